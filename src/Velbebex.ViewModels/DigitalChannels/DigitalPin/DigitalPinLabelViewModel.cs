using Velbebex.GarraRio.Model.Channels;
using Pin = Velbebex.GarraRio.Model.Channels.DigitalPin;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// The name of a digital pin as typed; an empty text falls back to the device name, an invalid
    /// one is kept in the entry but not applied.
    /// </summary>
    public class DigitalPinLabelViewModel : DigitalViewModelBase
    {
        private readonly Pin _pin;
        private string _pinLabel;

        public DigitalPinLabelViewModel(Pin pin)
            : base(pin)
        {
            _pin = pin;
            _pinLabel = pin.Name == PinLabelDefault ? string.Empty : pin.Name;
        }

        public string PinLabelDefault => "D" + _pin.Index;

        public string PinLabel
        {
            get => _pinLabel;
            set
            {
                if (!SetProperty(ref _pinLabel, value ?? string.Empty)) return;
                RaisePropertyChanged(nameof(IsValid));
                if (IsValid) _pin.Name = _pinLabel;
            }
        }

        /// <summary>Empty (the default name) or a valid channel name.</summary>
        public bool IsValid => _pinLabel.Length == 0 || ChannelSettings.IsValidName(_pinLabel);

        protected override void OnSourceChanged(string propertyName)
        {
        }
    }
}
