/*
 * Drives the holdoff off/on switch. The two commands write false or true into
 * Settings.HoldoffEnabled. IsOn and IsOff both come from that one flag, so exactly one of them is
 * true at any time. IsEnabled mirrors the inherited availability.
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
    /// Off/On switch for the holdoff.
    /// </summary>
    public class TriggerHoldoffOffOnViewModel : TriggerSettingsViewModelBase
    {
        public TriggerHoldoffOffOnViewModel(TriggerSettings settings = null) : base(settings)
        {
            OffCommand = new RelayCommand(() => Settings.HoldoffEnabled = false);
            OnCommand = new RelayCommand(() => Settings.HoldoffEnabled = true);
        }

        public ICommand OffCommand { get; }

        public ICommand OnCommand { get; }

        public bool IsOn => Settings.HoldoffEnabled;

        public bool IsOff => !Settings.HoldoffEnabled;

        public bool IsEnabled => IsAvailable;
    }
}
