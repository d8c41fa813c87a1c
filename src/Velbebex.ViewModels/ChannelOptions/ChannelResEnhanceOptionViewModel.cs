/*
 * Steps a channel's resolution enhancement through the fixed steps table on ChannelSettings, and
 * reports the resulting resolution as the device bits paired with the device bits plus the
 * enhancement.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Resolution enhancement of the channel, in steps of half a bit from 0 to 4 extra bits.
    /// </summary>
    public class ChannelResEnhanceOptionViewModel : ChannelViewModelBase
    {
        public ChannelResEnhanceOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            Increase = new RelayCommand(() => Step(+1));
            Decrease = new RelayCommand(() => Step(-1));
        }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public bool IsAvailable => Channel.IsAvailable && Channel.IsEnabled;

        public string ResEnhanceToolTipId => "ContextHelp.ResolutionEnhancement";

        public string ResEnhanceHyperlinkId => "ContextHelp.ResolutionEnhancementLink";

        public ChannelResolution SelectedValue =>
            new ChannelResolution(Model.DeviceResolutionBits, Model.DeviceResolutionBits + Channel.ResolutionEnhancementBits);

        private void Step(int direction)
        {
            var steps = ChannelSettings.ResolutionEnhancementSteps;
            var i = Array.IndexOf(steps, Channel.ResolutionEnhancementBits);
            // The index is clamped to the table, so stepping past either end keeps the end value;
            // a current value missing from the table has index -1 and snaps to the first step in
            // either direction.
            i = Math.Max(0, Math.Min(steps.Length - 1, i + direction));
            Channel.ResolutionEnhancementBits = steps[i];
        }
    }
}
