/*
 * Switches the logic source being edited between a level condition and a window condition by
 * mapping the two fixed strings onto its IsWindow flag. The choice list is filled once.
 * CurrentValue is worked out from the selected source on every read, so a change of selection
 * shows up without any state kept here.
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
    /// Level or window condition for the edited logic source.
    /// </summary>
    public class LogicTriggerThresholdModeViewModel : TriggerSettingsViewModelBase
    {
        public const string Level = "Level";
        public const string Window = "Window";

        public LogicTriggerThresholdModeViewModel(TriggerSettings settings = null) : base(settings)
        {
            ChoiceListHelper.Sync(Choices, new[] { Level, Window });
        }

        public ObservableCollection<string> Choices { get; } = new ObservableCollection<string>();

        public string CurrentValue
        {
            // With no source selected this reads Level.
            get => Settings.SelectedLogicSourceItem?.IsWindow == true ? Window : Level;
            // Any string other than Window, including null, sets IsWindow to false, so it counts
            // as Level.
            set => Settings.UpdateSelectedLogicSource(s => s.IsWindow = value == Window);
        }

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic && Settings.SelectedLogicSourceItem != null;
    }
}
