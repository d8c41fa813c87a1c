/*
 * Edits the operation that combines the logic sources by converting LogicOperation to and from
 * member names. The choice list holds every enum member name. The getter returns the current
 * member's name, and the setter parses the chosen name back. The row is available only while the
 * effective type is Logic.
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
    /// The gate that combines the logic sources (AND, OR, ...).
    /// </summary>
    public class TriggerLogicGateViewModel : TriggerSettingsViewModelBase
    {
        public TriggerLogicGateViewModel(TriggerSettings settings = null) : base(settings)
        {
            ChoiceListHelper.Sync(LogicOperationChoices, Enum.GetNames(typeof(LogicOperation)));
        }

        public ObservableCollection<string> LogicOperationChoices { get; } = new ObservableCollection<string>();

        public string LogicOperation
        {
            get => Settings.LogicOperation.ToString();
            set
            {
                // The enum type is written with its full name because, inside this class, the bare
                // name LogicOperation refers to the string property. Names that match no member
                // are ignored.
                if (Enum.TryParse(value, out Velbebex.Interfaces.Triggers.LogicOperation operation))
                {
                    Settings.LogicOperation = operation;
                }
            }
        }

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic;
    }
}
