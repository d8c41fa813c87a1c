/*
 * Edits the unit text shown with the custom phase bounds, and is enabled under the same condition
 * as the bounds. Null or unchanged text is ignored, so Changed runs only on a real change.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;

namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>The unit text of the custom phase bounds.</summary>
    public class PhaseRulersUnitOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersUnitOptionViewModel(RulersModel model) : base(model)
        {
        }

        public override bool IsEnabled => Model.PhaseRulersEnabled && Model.PhaseBoundaryMode == "Custom";

        public string CurrentUnit
        {
            get => Model.PhaseCustomUnit;
            set
            {
                if (value == null || value == Model.PhaseCustomUnit) return;
                Model.PhaseCustomUnit = value;
                Changed();
            }
        }
    }
}
