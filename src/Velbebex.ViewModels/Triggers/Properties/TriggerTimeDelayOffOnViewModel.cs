/*
 * Offers Off and On commands that write DelayEnabled on the shared trigger settings. IsOn and
 * IsOff are both read from that one flag, so exactly one of them is true at a time, and the switch
 * is enabled whenever the base class reports the settings available.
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
    /// Off/On switch for the post-trigger delay.
    /// </summary>
    public class TriggerTimeDelayOffOnViewModel : TriggerSettingsViewModelBase
    {
        public TriggerTimeDelayOffOnViewModel(TriggerSettings settings = null) : base(settings)
        {
            OffCommand = new RelayCommand(() => Settings.DelayEnabled = false);
            OnCommand = new RelayCommand(() => Settings.DelayEnabled = true);
        }

        public ICommand OffCommand { get; }

        public ICommand OnCommand { get; }

        public bool IsOn => Settings.DelayEnabled;

        public bool IsOff => !Settings.DelayEnabled;

        public bool IsEnabled => IsAvailable;
    }
}
