/*
 * Groups the lower, upper and unit options of the custom phase bounds. All three share one rulers
 * model, so each bound's clamp reads the other's latest value. The group is enabled under the same
 * condition as each child.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.ViewModels.Rulers.Phase.Custom;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>The custom bounds (lower, upper) and unit; enabled in Custom boundary mode.</summary>
    public class PhaseRulersCustomOptionsViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersCustomOptionsViewModel(RulersModel model) : base(model)
        {
            LowerOptionViewModel = new PhaseRulersLowerOptionViewModel(model);
            UpperOptionViewModel = new PhaseRulersUpperOptionViewModel(model);
            UnitOptionViewModel = new PhaseRulersUnitOptionViewModel(model);
        }

        public override bool IsEnabled => Model.PhaseRulersEnabled && Model.PhaseBoundaryMode == "Custom";

        public PhaseRulersLowerOptionViewModel LowerOptionViewModel { get; }
        public PhaseRulersUpperOptionViewModel UpperOptionViewModel { get; }
        public PhaseRulersUnitOptionViewModel UnitOptionViewModel { get; }
    }
}
