/*
 * Edits threshold 1 of the logic source being edited as a stepped engineering value.
 * TriggerValueViewModelBase does the stepping and display, using the RawValue, Minimum, Maximum
 * and Unit overrides here. The range runs from -SourceRange to +SourceRange. IsWindow lets the
 * view tell whether a second threshold applies. The row is available only for the Logic type while
 * a source is selected.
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
    /// Threshold 1 of the edited logic source.
    /// </summary>
    public class LogicTriggerThreshold1ViewModel : TriggerValueViewModelBase
    {
        public LogicTriggerThreshold1ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Threshold1 { get => Value; set => Value = value; }

        public bool IsWindow => Settings.SelectedLogicSourceItem?.IsWindow == true;

        public ICommand Previous => DecreaseCommand;

        public ICommand Next => IncreaseCommand;

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic && Settings.SelectedLogicSourceItem != null;

        protected override double RawValue
        {
            // With no source selected this reads 0.
            get => Settings.SelectedLogicSourceItem?.Threshold1 ?? 0;
            set => Settings.UpdateSelectedLogicSource(s => s.Threshold1 = value);
        }

        /// <summary>
        /// Example: a SourceRange of 5 allows values from -5 to 5.
        /// </summary>
        protected override double Minimum => -Settings.SourceRange;

        protected override double Maximum => Settings.SourceRange;

        protected override string Unit => Settings.SourceUnit;
    }
}
