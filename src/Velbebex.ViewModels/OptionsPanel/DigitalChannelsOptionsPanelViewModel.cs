/*
 * Collects the option view models of one DigitalPort. The pins, threshold, hysteresis and display
 * size children all edit the port, while the group creator gets the whole ChannelSettingsModel
 * instead. The panel subscribes to nothing itself, and Dispose only disposes the five children it
 * built.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using Velbebex.ViewModels.DigitalChannels.Port;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// Options panel of a digital port: pins (show, name, invert, colour), threshold, hysteresis,
    /// display size, and creating a group.
    /// </summary>
    public class DigitalChannelsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DigitalChannelsOptionsPanelViewModel(ChannelSettingsModel model, DigitalPort port)
        {
            Port = port;
            DigitalPinsViewModel = new DigitalPinsViewModel(port);
            ThresholdViewModel = new DigitalPortThresholdViewModel(port);
            HysteresisViewModel = new DigitalPortHysteresisViewModel(port);
            DigitalPortDisplaySizeViewModel = new DigitalPortDisplaySizeViewModel(port);
            CreateDigitalGroupViewModel = new CreateDigitalGroupViewModel(model);
        }

        public DigitalPort Port { get; }

        /// <summary>
        /// Read from the port on every get; this class raises no change notification for it.
        /// </summary>
        public string PortName => Port.Name;

        public DigitalPinsViewModel DigitalPinsViewModel { get; }

        public DigitalPortThresholdViewModel ThresholdViewModel { get; }

        public DigitalPortHysteresisViewModel HysteresisViewModel { get; }

        public DigitalPortDisplaySizeViewModel DigitalPortDisplaySizeViewModel { get; }

        public CreateDigitalGroupViewModel CreateDigitalGroupViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed here because this panel created them; the port and model
                // are left alone.
                DigitalPinsViewModel.Dispose();
                ThresholdViewModel.Dispose();
                HysteresisViewModel.Dispose();
                DigitalPortDisplaySizeViewModel.Dispose();
                CreateDigitalGroupViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
