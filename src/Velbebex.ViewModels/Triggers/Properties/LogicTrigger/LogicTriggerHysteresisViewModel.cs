/*
 * Shows the hysteresis of the logic source being edited as a stepped engineering value.
 * TriggerValueViewModelBase does the stepping, the limits and the display, using the RawValue,
 * Minimum, Maximum, StepSize and Unit overrides here. Reads and writes go to
 * Settings.SelectedLogicSourceItem. The row is available only for the Logic type while a source is
 * selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// Hysteresis of the edited logic source's condition.
    /// </summary>
    public class LogicTriggerHysteresisViewModel : TriggerValueViewModelBase
    {
        public LogicTriggerHysteresisViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Hysteresis { get => Value; set => Value = value; }

        public ICommand PreviousHysteresis => DecreaseCommand;

        public ICommand NextHysteresis => IncreaseCommand;

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic && Settings.SelectedLogicSourceItem != null;

        protected override double RawValue
        {
            // With no source selected this reads 0 and does not throw.
            get => Settings.SelectedLogicSourceItem?.Hysteresis ?? 0;
            set => Settings.UpdateSelectedLogicSource(s => s.Hysteresis = value);
        }

        protected override double Minimum => 0;

        protected override double Maximum => Settings.SourceRange;

        /// <summary>
        /// The range is split into 200 steps. Example: a SourceRange of 10 gives steps of 0.05
        /// between 0 and 10.
        /// </summary>
        protected override double StepSize => Settings.SourceRange / 200.0;

        protected override string Unit => Settings.SourceUnit;
    }
}
