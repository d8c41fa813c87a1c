/*
 * Exposes a channel's inversion as two commands and two mirror-image flags, and re-raises both
 * flags whenever the channel reports a change to its inversion setting.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Inverts the channel's samples; IsInverted and IsNotInverted are always opposite.
    /// </summary>
    public class ChannelInvertOptionViewModel : ChannelViewModelBase
    {
        public ChannelInvertOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            Off = new RelayCommand(() => Channel.IsInverted = false);
            On = new RelayCommand(() => Channel.IsInverted = true);
        }

        public ICommand Off { get; }

        public ICommand On { get; }

        public bool IsInverted => Channel.IsInverted;

        public bool IsNotInverted => !Channel.IsInverted;

        protected override void OnChannelChanged(string propertyName)
        {
            // Both names are raised together, so views bound to either flag update from one
            // channel change.
            if (propertyName == nameof(ChannelSettings.IsInverted)) RaisePropertiesChanged(nameof(IsInverted), nameof(IsNotInverted));
        }
    }
}
