/*
 * Groups the three per-pin view models for one row of a port's options: the enabled switch, the
 * label and the settings. All three are built around the same pin, and this row creates and
 * disposes them.
 */
using Velbebex.MVVM.Base;
using Pin = Velbebex.GarraRio.Model.Channels.DigitalPin;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// One pin's row in the port options: show/hide, name, inversion and colour.
    /// </summary>
    public class DigitalPinsItemViewModel : ViewModelBase
    {
        public DigitalPinsItemViewModel(Pin pin)
        {
            Pin = pin;
            // All three share the same pin instance, so a change made through one is a change to
            // the pin the others read.
            DigitalPinEnabled = new DigitalPinEnabledViewModel(pin);
            DigitalPinLabel = new DigitalPinLabelViewModel(pin);
            DigitalPinSettings = new DigitalPinSettingsViewModel(pin);
        }

        public Pin Pin { get; }

        public DigitalPinEnabledViewModel DigitalPinEnabled { get; }

        public DigitalPinLabelViewModel DigitalPinLabel { get; }

        public DigitalPinSettingsViewModel DigitalPinSettings { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The row created these three, so it disposes them.
                DigitalPinEnabled.Dispose();
                DigitalPinLabel.Dispose();
                DigitalPinSettings.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
