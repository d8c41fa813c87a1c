/*
 * Works like the behaviour picker, but for the panel position. Enum names fill the list, the
 * setter parses a name and stores it in LayoutPreferences, and the PanelsPositionChanged event
 * raises the bound property again. Dispose removes that subscription.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>Where the options panel sits (left or right), kept by <see cref="LayoutPreferences"/>.</summary>
    public class PanelLayoutViewModel : ViewModelBase
    {
        private readonly LayoutPreferences _layout;

        public PanelLayoutViewModel(LayoutPreferences layout)
        {
            // A null argument falls back to LayoutPreferences.Instance.
            _layout = layout ?? LayoutPreferences.Instance;
            _layout.PanelsPositionChanged += OnChanged;
        }

        public ObservableCollection<string> PanelsPositions { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(PanelPosition)));

        public string PanelsPosition
        {
            get => _layout.PanelsPosition.ToString();
            set
            {
                // A name that doesn't parse is ignored, and the position stays unchanged.
                if (Enum.TryParse(value, out PanelPosition position)) _layout.PanelsPosition = position;
            }
        }

        /// <summary>
        /// The handler only raises the notification; the getter then rereads the layout.
        /// </summary>
        private void OnChanged(PanelPosition position) => RaisePropertyChanged(nameof(PanelsPosition));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _layout.PanelsPositionChanged -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
