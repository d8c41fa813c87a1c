using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// Details tab of the custom probe editor: the name (not blank, at most 40 characters, no tab or
    /// line break) and the unit.
    /// </summary>
    public class ProbeDetailsViewModel : ViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeDetailsViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            ProbeDetailsUnitsViewModel = new ProbeDetailsUnitsViewModel(draft);
            ProbeDetailsUnitsViewModel.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(IsValid));
        }

        public string Name
        {
            get => _draft.Name;
            set
            {
                if (_draft.Name == value) return;
                _draft.Name = value;
                RaisePropertiesChanged(nameof(Name), nameof(IsNameValid), nameof(IsValid));
            }
        }

        public bool IsNameValid => IsValidName(_draft.Name);

        public static bool IsValidName(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Length <= 40 && !name.Any(char.IsControl);

        public ProbeDetailsUnitsViewModel ProbeDetailsUnitsViewModel { get; }

        /// <summary>Next and Finish are allowed while this is true.</summary>
        public bool IsValid => IsNameValid && ProbeDetailsUnitsViewModel.IsUnitValid;

        protected override void Dispose(bool disposing)
        {
            if (disposing) ProbeDetailsUnitsViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
