/*
 * Lists the pins of one digital port as row view models built once at construction, and offers
 * Enable all and Disable all. Both commands write Enabled on the port's pin models directly, not
 * through the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DigitalChannels.DigitalPin
{
    /// <summary>
    /// The pins of a digital port, with Enable all and Disable all.
    /// </summary>
    public class DigitalPinsViewModel : ViewModelBase
    {
        private readonly DigitalPort _port;

        public DigitalPinsViewModel(DigitalPort port)
        {
            _port = port;
            // The rows are materialised once, so the same instances are kept until they are
            // disposed. Pins added to the port later get no row.
            DigitalPins = port.Pins.Select(p => new DigitalPinsItemViewModel(p)).ToList().AsReadOnly();
            EnableAll = new RelayCommand(() => SetAll(true));
            DisableAll = new RelayCommand(() => SetAll(false));
        }

        public IReadOnlyList<DigitalPinsItemViewModel> DigitalPins { get; }

        public ICommand EnableAll { get; }

        public ICommand DisableAll { get; }

        private void SetAll(bool enabled)
        {
            // Writes Enabled on every pin of the port's model, not only the pins that have a row.
            foreach (var pin in _port.Pins) pin.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The rows were created here, so they are disposed here.
                foreach (var item in DigitalPins) item.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
