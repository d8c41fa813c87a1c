/*
 * Represents one trigger type tile. Its command passes the tile's fixed TriggerType to
 * Settings.SetType, and IsSelected compares that type with the settings' current Type on each
 * read, so selecting one tile makes every tile over the same settings report the new selection.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// One tile of the trigger type list: selecting it sets the trigger type.
    /// </summary>
    public class TriggerTypeSelectionItemViewModel : TriggerSettingsViewModelBase
    {
        public TriggerTypeSelectionItemViewModel(TriggerSettings settings, TriggerType triggerType, bool isBeta = false) : base(settings)
        {
            TriggerType = triggerType;
            IsBeta = isBeta;
            SelectTriggerTypeCommand = new RelayCommand(() => Settings.SetType(TriggerType));
        }

        public TriggerType TriggerType { get; }

        public bool IsBeta { get; }

        public bool IsSelected => Settings.Type == TriggerType;

        public ICommand SelectTriggerTypeCommand { get; }
    }
}
