/*
 * Offers the panel behaviour enum as a list of names for a picker. The setter parses a chosen name
 * back into the enum and stores it in LayoutPreferences. The layout's change event comes back
 * through OnChanged to refresh the bound string. The handler is attached in the constructor and
 * detached in Dispose, so an instance that is never disposed stays attached to the layout.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>How the options panel behaves (embedded beside the graph or floating over it), kept by <see cref="LayoutPreferences"/>.</summary>
    public class PanelBehaviourViewModel : ViewModelBase
    {
        private readonly LayoutPreferences _layout;

        public PanelBehaviourViewModel(LayoutPreferences layout)
        {
            // A null argument falls back to the shared LayoutPreferences instance.
            _layout = layout ?? LayoutPreferences.Instance;
            _layout.PanelsBehaviourChanged += OnChanged;
        }

        public ObservableCollection<string> PanelsBehaviours { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(PanelBehaviour)));

        public string PanelsBehaviour
        {
            get => _layout.PanelsBehaviour.ToString();
            set
            {
                // A null or unknown name fails to parse and is ignored, which leaves the stored
                // behaviour as it was.
                if (Enum.TryParse(value, out PanelBehaviour behaviour)) _layout.PanelsBehaviour = behaviour;
            }
        }

        /// <summary>
        /// The argument is not used, because the getter reads the value again from the layout.
        /// </summary>
        private void OnChanged(PanelBehaviour behaviour) => RaisePropertyChanged(nameof(PanelsBehaviour));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _layout.PanelsBehaviourChanged -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
