/*
 * Sets the channel Mode through three commands and reports it as three flags, one per mode.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Off / Manual / Auto: exactly one is true; Auto lets auto-ranging choose the range.
    /// </summary>
    public class ChannelEnabledOptionViewModel : ChannelViewModelBase
    {
        public ChannelEnabledOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            // Each command writes Mode directly; the flags refresh only through the channel's
            // change notification.
            SetOff = new RelayCommand(() => Channel.Mode = ChannelMode.Off);
            SetManual = new RelayCommand(() => Channel.Mode = ChannelMode.Manual);
            SetAuto = new RelayCommand(() => Channel.Mode = ChannelMode.Auto);
        }

        public ICommand SetOff { get; }

        public ICommand SetManual { get; }

        public ICommand SetAuto { get; }

        public bool IsOff => Channel.Mode == ChannelMode.Off;

        public bool IsManual => Channel.Mode == ChannelMode.Manual;

        public bool IsAuto => Channel.Mode == ChannelMode.Auto;

        protected override void OnChannelChanged(string propertyName)
        {
            // All three flags are raised together on a Mode change, since switching modes flips
            // two of them. No other channel property raises anything here.
            if (propertyName == nameof(ChannelSettings.Mode)) RaisePropertiesChanged(nameof(IsOff), nameof(IsManual), nameof(IsAuto));
        }
    }
}
