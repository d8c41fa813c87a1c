/*
 * Edits how the measured time is compared with time 1 and time 2 by converting the
 * TriggerCondition enum to and from member names. The choice list holds every member name and is
 * filled once. The getter reads Settings.Condition on each call, and the setter parses the chosen
 * name and ignores text that names no member. Availability and visibility both follow
 * HasTimeQualifier.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// How the measured time is compared with time 1 and time 2.
    /// </summary>
    public class TriggerConditionViewModel : TriggerSettingsViewModelBase
    {
        public TriggerConditionViewModel(TriggerSettings settings = null) : base(settings)
        {
            ChoiceListHelper.Sync(AvailableConditionCollection, Enum.GetNames(typeof(TriggerCondition)));
        }

        public ObservableCollection<string> AvailableConditionCollection { get; } = new ObservableCollection<string>();

        public string CurrentCondition
        {
            get => Settings.Condition.ToString();
            set
            {
                if (Enum.TryParse(value, out TriggerCondition condition))
                {
                    Settings.Condition = condition;
                }
            }
        }

        public override bool IsAvailable => base.IsAvailable && Settings.HasTimeQualifier;

        /// <summary>Shown for the trigger types with a time qualifier.</summary>
        public bool IsVisible => Settings.HasTimeQualifier;
    }
}
