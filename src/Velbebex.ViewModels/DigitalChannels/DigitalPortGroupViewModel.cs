using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The tile of a digital port: its name, threshold (stepped by the arrows) or status, and a click
    /// that opens the port's options panel.
    /// </summary>
    public class DigitalPortGroupViewModel : DigitalViewModelBase
    {
        /// <summary>Channel indices of the digital ports start here (after the analog channels).</summary>
        public const int FirstPortChannelIndex = 100;

        private readonly ChannelSettingsModel _model;
        private readonly DigitalPort _port;
        private DigitalChannelsOptionsPanelViewModel _panel;

        public DigitalPortGroupViewModel(ChannelSettingsModel model, DigitalPort port)
            : base(port)
        {
            _model = model;
            _port = port;
            IncrementThresholdCommand = new RelayCommand(() => _port.StepThreshold(+1));
            DecrementThresholdCommand = new RelayCommand(() => _port.StepThreshold(-1));
            OpenOptionsPanelCommand = new RelayCommand(OpenPanel);
        }

        public int ChannelIndex => FirstPortChannelIndex + _port.Index;

        public string PortName => _port.Name;

        public IEngineeringNumber PortThreshold => ChannelValues.Number(_port.Threshold, "V");

        /// <summary>"Off" when no pin of the port is shown (resource "DigitalPorts.PortStatus.{status}").</summary>
        public string Status => _port.Pins.Any(p => p.Enabled) ? "On" : "Off";

        /// <summary>The status shows instead of the threshold while the port has no pin shown.</summary>
        public bool StatusVisible => !_port.Pins.Any(p => p.Enabled);

        public bool IsSensitive => _port.Enabled;

        public ICommand IncrementThresholdCommand { get; }

        public ICommand DecrementThresholdCommand { get; }

        public ICommand OpenOptionsPanelCommand { get; }

        private void OpenPanel()
        {
            if (!VelbebexIoC.Default.IsRegistered<IOptionsPanelService>()) return;
            if (_panel == null || _panel.IsDisposed) _panel = new DigitalChannelsOptionsPanelViewModel(_model, _port);
            VelbebexIoC.Default.Resolve<IOptionsPanelService>().Toggle(_panel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _panel?.Dispose();
            base.Dispose(disposing);
        }
    }
}
