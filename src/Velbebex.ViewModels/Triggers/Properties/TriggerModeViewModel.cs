/*
 * Edits the trigger mode by converting the TriggerMode enum to and from member names. The list
 * holds every member name and is filled once. Names that match no member leave Settings.Mode
 * unchanged.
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
    /// Trigger mode choice: None, Auto, Repeat, Single.
    /// </summary>
    public class TriggerModeViewModel : TriggerSettingsViewModelBase
    {
        public TriggerModeViewModel(TriggerSettings settings = null) : base(settings)
        {
            ChoiceListHelper.Sync(AvailableModeCollection, Enum.GetNames(typeof(TriggerMode)));
        }

        public ObservableCollection<string> AvailableModeCollection { get; } = new ObservableCollection<string>();

        public string CurrentMode
        {
            get => Settings.Mode.ToString();
            set
            {
                if (Enum.TryParse(value, out TriggerMode mode))
                {
                    Settings.Mode = mode;
                }
            }
        }

        /// <summary>The mode can be changed whenever the device can trigger.</summary>
        public override bool IsAvailable => Settings.IsAvailable;
    }
}
