using System.Linq;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// Details tab of the custom probe editor: the name (not blank, at most 40 characters, no tab or
    /// line break) and the unit.
    /// </summary>
    public class ProbeDetailsViewModel : ValidatingTabViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeDetailsViewModel(CustomProbeDraft draft)
            : base("Probes.TabDetails", "IconsImages.TabIcons_ChannelProbes_alpha_152x72")
        {
            _draft = draft;
            ProbeDetailsUnitsViewModel = new ProbeDetailsUnitsViewModel(draft);
            ProbeDetailsUnitsViewModel.PropertyChanged += (s, e) => Validate();
            Validate();
        }

        public string Name
        {
            get => _draft.Name;
            set
            {
                if (_draft.Name == value) return;
                _draft.Name = value;
                RaisePropertiesChanged(nameof(Name), nameof(IsNameValid));
                Validate();
            }
        }

        public bool IsNameValid => IsValidName(_draft.Name);

        public static bool IsValidName(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Length <= 40 && !name.Any(char.IsControl);

        public ProbeDetailsUnitsViewModel ProbeDetailsUnitsViewModel { get; }

        /// <summary>The tab is valid (Next and Finish allowed) while the name and the unit are.</summary>
        public override bool Validate()
        {
            IsValid = IsNameValid && ProbeDetailsUnitsViewModel.IsUnitValid;
            return IsValid;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ProbeDetailsUnitsViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
