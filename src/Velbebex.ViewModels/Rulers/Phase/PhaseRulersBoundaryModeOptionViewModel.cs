/*
 * Chooses how phase ruler bounds are expressed, from a fixed list of four modes stored as text in
 * the rulers model. The custom bound options test for the exact text "Custom".
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>The phase units: degrees, radians, percent, or custom bounds.</summary>
    public class PhaseRulersBoundaryModeOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersBoundaryModeOptionViewModel(RulersModel model) : base(model)
        {
        }

        public ObservableCollection<string> BoundaryModes { get; } = new ObservableCollection<string> { "Degrees", "Radians", "Percent", "Custom" };

        public string CurrentBoundaryMode
        {
            get => Model.PhaseBoundaryMode;
            set
            {
                // Null or the current mode is ignored, so Changed runs only on a real change.
                if (value == null || value == Model.PhaseBoundaryMode) return;
                Model.PhaseBoundaryMode = value;
                Changed();
            }
        }
    }
}
