/*
 * Exposes a digital port's logic threshold in volts. It can be set directly or stepped up and down
 * by the port. The allowed range runs from -ThresholdLimit to +ThresholdLimit.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The logic threshold of a digital port, ±5 V in steps of 0.1 V.
    /// </summary>
    public class DigitalPortThresholdViewModel : DigitalViewModelBase
    {
        private readonly DigitalPort _port;

        public DigitalPortThresholdViewModel(DigitalPort port)
            : base(port)
        {
            _port = port;
            IncreaseThresholdValue = new RelayCommand(() => _port.StepThreshold(+1));
            DecreaseThresholdValue = new RelayCommand(() => _port.StepThreshold(-1));
        }

        public EngineeringNumber ThresholdValue
        {
            get => ChannelValues.Number(_port.Threshold, "V");
            set
            {
                // A null value is ignored and leaves the threshold unchanged. Any other value is
                // passed to the port as it is.
                if (value != null) _port.Threshold = value.Value;
            }
        }

        /// <summary>
        /// The range is symmetric around zero and is built again on each get.
        /// </summary>
        public Range<EngineeringNumber> ThresholdRange => ChannelValues.Range(-DigitalPort.ThresholdLimit, DigitalPort.ThresholdLimit, "V");

        public ICommand IncreaseThresholdValue { get; }

        public ICommand DecreaseThresholdValue { get; }
    }
}
