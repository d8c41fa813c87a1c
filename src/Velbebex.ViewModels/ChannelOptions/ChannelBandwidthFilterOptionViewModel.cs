/*
 * Maps the channel's BandwidthLimit flag to one of two choice strings for a selector.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The bandwidth limit of the channel: Off or 20 MHz (resource "Toolbars.Bandwidth{choice}Label").
    /// </summary>
    public class ChannelBandwidthFilterOptionViewModel : ChannelViewModelBase
    {
        public const string Off = "Off";
        public const string Limit20MHz = "20MHz";

        public ChannelBandwidthFilterOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
        }

        public ObservableCollection<string> BwFilterChoices { get; } = new ObservableCollection<string> { Off, Limit20MHz };

        public string BwFilter
        {
            get => Channel.BandwidthLimit ? Limit20MHz : Off;
            // Any string other than Limit20MHz, null included, turns the limit off.
            set => Channel.BandwidthLimit = value == Limit20MHz;
        }

        /// <summary>
        /// Reports only the device side; IsAvailable also requires the channel to be available.
        /// </summary>
        public bool HasBandwidthLimit => Model.HasBandwidthLimit;

        /// <summary>
        /// Hidden when the channel is unavailable or the device has no bandwidth limit.
        /// </summary>
        public bool IsAvailable => Channel.IsAvailable && Model.HasBandwidthLimit;
    }
}
