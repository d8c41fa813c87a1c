/*
 * Builds one selectable item per LogicTriggerDirection value, all on the same TriggerSettings, and
 * disposes them along with itself. Each item works out its own selected state from
 * Settings.LogicDirection, so this list keeps no selection of its own. Like the items, the list is
 * available only while the effective trigger type is Logic.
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
    /// The choices of when the logic trigger fires.
    /// </summary>
    public class LogicTriggerDirectionViewModel : TriggerSettingsViewModelBase
    {
        public LogicTriggerDirectionViewModel(TriggerSettings settings = null) : base(settings)
        {
            // Enum.GetValues returns members in order of their underlying value, and that sets the
            // item order. The list does not change after construction.
            foreach (LogicTriggerDirection direction in Enum.GetValues(typeof(LogicTriggerDirection)))
            {
                DirectionChoices.Add(new LogicTriggerDirectionItemViewModel(Settings, direction));
            }
        }

        public ObservableCollection<LogicTriggerDirectionItemViewModel> DirectionChoices { get; } = new ObservableCollection<LogicTriggerDirectionItemViewModel>();

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (LogicTriggerDirectionItemViewModel item in DirectionChoices)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
