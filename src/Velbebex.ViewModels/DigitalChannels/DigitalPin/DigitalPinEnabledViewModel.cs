using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Pin = Velbebex.GarraRio.Model.Channels.DigitalPin;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// Shows or hides one digital pin (the button is labelled with the pin's device name, D0..D15).
    /// </summary>
    public class DigitalPinEnabledViewModel : DigitalViewModelBase
    {
        private readonly Pin _pin;

        public DigitalPinEnabledViewModel(Pin pin)
            : base(pin)
        {
            _pin = pin;
            ToggleDisplayed = new RelayCommand(() => _pin.Enabled = !_pin.Enabled);
        }

        public bool Displayed => _pin.Enabled;

        public string DeviceName => "D" + _pin.Index;

        public ICommand ToggleDisplayed { get; }
    }
}
