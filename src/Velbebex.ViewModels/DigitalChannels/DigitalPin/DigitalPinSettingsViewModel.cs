/*
 * Edits a digital pin's inversion and colour directly on the pin model, with no local copy. The
 * getters read the pin each time, so they always reflect its current state.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;
using Pin = Velbebex.GarraRio.Model.Channels.DigitalPin;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// Inversion and colour of a digital pin.
    /// </summary>
    public class DigitalPinSettingsViewModel : DigitalViewModelBase
    {
        private readonly Pin _pin;

        public DigitalPinSettingsViewModel(Pin pin)
            : base(pin)
        {
            _pin = pin;
            // Each command writes the pin's inversion directly. IsInverted and IsNotInverted then
            // read it back from the pin.
            SetInvertedOn = new RelayCommand(() => _pin.IsInverted = true);
            SetInvertedOff = new RelayCommand(() => _pin.IsInverted = false);
        }

        public ICommand SetInvertedOn { get; }

        public ICommand SetInvertedOff { get; }

        public bool IsInverted => _pin.IsInverted;

        public bool IsNotInverted => !_pin.IsInverted;

        public Color Colour
        {
            // ChannelValues converts between the pin's stored colour and the drawing Color in both
            // directions.
            get => ChannelValues.ToColor(_pin.Colour);
            set => _pin.Colour = ChannelValues.FromColor(value);
        }
    }
}
