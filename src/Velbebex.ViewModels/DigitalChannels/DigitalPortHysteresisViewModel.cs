/*
 * Exposes a digital port's hysteresis as a volt value read from the port each time. Its two
 * commands step it up or down by one choice; the port decides which values are allowed.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The hysteresis of a digital port's threshold, stepped through its choices.
    /// </summary>
    public class DigitalPortHysteresisViewModel : DigitalViewModelBase
    {
        private readonly DigitalPort _port;

        public DigitalPortHysteresisViewModel(DigitalPort port)
            : base(port)
        {
            _port = port;
            // StepHysteresis with +1 or -1 moves one place through the port's choices.
            IncreaseHysteresisValue = new RelayCommand(() => _port.StepHysteresis(+1));
            DecreaseHysteresisValue = new RelayCommand(() => _port.StepHysteresis(-1));
        }

        /// <summary>
        /// Read from the port on every get and shown with the unit V.
        /// </summary>
        public EngineeringNumber HysteresisValue => ChannelValues.Number(_port.HysteresisVolts, "V");

        public ICommand IncreaseHysteresisValue { get; }

        public ICommand DecreaseHysteresisValue { get; }
    }
}
