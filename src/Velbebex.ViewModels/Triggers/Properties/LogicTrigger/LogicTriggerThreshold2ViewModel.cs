/*
 * Edits threshold 2 of the logic source being edited, the second bound used when that source's
 * condition is a window. It works like the threshold 1 row. TriggerValueViewModelBase does the
 * stepping, and RawValue reads and writes Threshold2 of Settings.SelectedLogicSourceItem within
 * -SourceRange to +SourceRange. Availability does not test IsWindow. IsWindow is exposed on its
 * own so the view can use it.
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
    /// Threshold 2 of the edited logic source (window conditions only).
    /// </summary>
    public class LogicTriggerThreshold2ViewModel : TriggerValueViewModelBase
    {
        public LogicTriggerThreshold2ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Threshold2 { get => Value; set => Value = value; }

        public bool IsWindow => Settings.SelectedLogicSourceItem?.IsWindow == true;

        public ICommand Previous => DecreaseCommand;

        public ICommand Next => IncreaseCommand;

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic && Settings.SelectedLogicSourceItem != null;

        protected override double RawValue
        {
            // Reads 0 while no source is selected.
            get => Settings.SelectedLogicSourceItem?.Threshold2 ?? 0;
            set => Settings.UpdateSelectedLogicSource(s => s.Threshold2 = value);
        }

        protected override double Minimum => -Settings.SourceRange;

        protected override double Maximum => Settings.SourceRange;

        protected override string Unit => Settings.SourceUnit;
    }
}
