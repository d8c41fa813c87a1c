/*
 * Presents the HT pickup probe mode of one channel as a fixed list of choices bound to the
 * channel's setting, and reports whether that setting applies to the channel's current probe.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The mode of an HT pickup probe (resource "Probes.DeviceProbeMode{choice}Text"); shown only with that probe.
    /// </summary>
    public class ChannelHtPickupProbeModeViewModel : ChannelViewModelBase
    {
        public ChannelHtPickupProbeModeViewModel(ChannelSettings channel)
            : base(channel)
        {
        }

        public ObservableCollection<string> ProbeModeChoices { get; } = new ObservableCollection<string> { "Standard", "Inverted", "Coil" };

        public string ProbeMode
        {
            get => Channel.HtPickupMode;
            set
            {
                // Values outside the three choices are dropped, so the channel keeps its previous
                // mode.
                if (ProbeModeChoices.Contains(value)) Channel.HtPickupMode = value;
            }
        }

        /// <summary>
        /// False when the channel has no probe.
        /// </summary>
        public bool IsAvailable => Channel.Probe?.HardwareGroup == HardwareGroup.HtPickup;
    }
}
