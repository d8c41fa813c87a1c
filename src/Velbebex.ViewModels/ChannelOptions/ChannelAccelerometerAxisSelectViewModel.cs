/*
 * Offers the three accelerometer axes as choices and writes the chosen axis to the channel
 * settings.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The axis of an accelerometer probe; shown only with that probe.
    /// </summary>
    public class ChannelAccelerometerAxisSelectViewModel : ChannelViewModelBase
    {
        public ChannelAccelerometerAxisSelectViewModel(ChannelSettings channel)
            : base(channel)
        {
        }

        public ObservableCollection<string> AxisChoices { get; } = new ObservableCollection<string> { "X", "Y", "Z" };

        public string SelectedAxis
        {
            get => Channel.AccelerometerAxis;
            set
            {
                // Values other than X, Y and Z, null included, are ignored and leave the stored
                // axis unchanged.
                if (AxisChoices.Contains(value)) Channel.AccelerometerAxis = value;
            }
        }

        /// <summary>
        /// A channel with no probe gives null here, which never equals Accelerometer, so the option
        /// is hidden.
        /// </summary>
        public bool IsAvailable => Channel.Probe?.HardwareGroup == HardwareGroup.Accelerometer;
    }
}
