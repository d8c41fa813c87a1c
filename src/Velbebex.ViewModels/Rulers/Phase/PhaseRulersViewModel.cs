/*
 * Groups the phase ruler options: on/off, boundary mode, custom bounds, partitions and wrap. Every
 * child is built on the same rulers model and reads and writes it directly. A change made through
 * one, such as switching the mode to "Custom", is therefore what the others see on their next
 * read.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>The phase rulers section: on/off, boundary mode, custom bounds, partitions and wrap.</summary>
    public class PhaseRulersViewModel : ViewModelBase
    {
        public PhaseRulersViewModel(RulersModel model)
        {
            EnabledOptionViewModel = new PhaseRulersEnabledOptionViewModel(model);
            BoundaryModeOptionViewModel = new PhaseRulersBoundaryModeOptionViewModel(model);
            CustomOptionsViewModel = new PhaseRulersCustomOptionsViewModel(model);
            PartitionsOptionViewModel = new PhaseRulersPartitionsOptionViewModel(model);
            WrapOptionViewModel = new PhaseRulersWrapOptionViewModel(model);
        }

        public PhaseRulersEnabledOptionViewModel EnabledOptionViewModel { get; }
        public PhaseRulersBoundaryModeOptionViewModel BoundaryModeOptionViewModel { get; }
        public PhaseRulersCustomOptionsViewModel CustomOptionsViewModel { get; }
        public PhaseRulersPartitionsOptionViewModel PartitionsOptionViewModel { get; }
        public PhaseRulersWrapOptionViewModel WrapOptionViewModel { get; }
    }
}
