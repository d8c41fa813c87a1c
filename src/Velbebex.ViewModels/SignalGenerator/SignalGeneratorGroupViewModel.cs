/*
 * Drives the signal generator tile. It shows whether a generator is present and on, the wave
 * image, the frequency, the amplitude and the sweep and trigger state. It also offers arrow
 * commands for frequency and amplitude and a command that opens or closes the options panel. The
 * arrow commands belong to frequency and amplitude view models that the tile creates and disposes
 * itself, so stepping here uses the same rules as the panel entries. Every displayed value is read
 * from the settings on access and refreshed on the settings Changed event.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>
    /// The signal generator tile: Off or the wave icon, frequency, amplitude and sweep; its arrows
    /// step the frequency and the amplitude once per command; a click opens the panel.
    /// </summary>
    public class SignalGeneratorGroupViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;
        private readonly PanelLink<SignalGeneratorOptionsPanelViewModel> _panel;
        /// <summary>
        /// Created privately for their step commands; the tile disposes them, so they must not be
        /// handed out elsewhere.
        /// </summary>
        private readonly Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFrequencyViewModel _frequency;
        private readonly Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorAmplitudeViewModel _amplitude;
        private bool _isPanelOpen;

        public SignalGeneratorGroupViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            _frequency = new Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFrequencyViewModel(settings);
            _amplitude = new Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorAmplitudeViewModel(settings);
            // The tile's arrows are the child commands themselves, so a press writes through the
            // child to the settings, and the tile refreshes on the resulting Changed event.
            NextFrequency = _frequency.Next;
            PreviousFrequency = _frequency.Previous;
            NextAmplitude = _amplitude.Next;
            PreviousAmplitude = _amplitude.Previous;
            // The panel link reports the open state through this callback. It is passed through
            // UiThread.Run before IsPanelOpen is set, so the property change is raised from that
            // call.
            _panel = new PanelLink<SignalGeneratorOptionsPanelViewModel>(open => UiThread.Run(() => IsPanelOpen = open));
            // Each click toggles the panel, so the same command opens and closes it.
            ShowPanel = new RelayCommand(() => _panel.Toggle());
            _settings.Changed += OnChanged;
        }

        public bool SignalGeneratorAvailable => _settings.Present;

        public bool SignalGeneratorEnabled => _settings.Enabled;

        /// <summary>
        /// An arbitrary wave takes the Arbitrary image whatever WaveType holds; otherwise the image
        /// name is the wave type's name.
        /// </summary>
        public string WaveTypeImageResourceId => SignalGeneratorChoiceViewModelBase.ImageFor(_settings.IsArbitrary ? "Arbitrary" : _settings.WaveType.ToString());

        public bool TriggerEnabled => _settings.TriggerEnabled;

        public bool ShowSweepLabel => _settings.Enabled && _settings.SweepEnabled;

        /// <summary>
        /// Frequency is hidden while sweeping, because the sweep sets it, and for a DC voltage
        /// output, which has no frequency.
        /// </summary>
        public bool FrequencyAvailable => _settings.Enabled && !_settings.SweepEnabled && _settings.WaveType != DemoWaveType.DcVoltage;

        public bool AmplitudeAvailable => _settings.Enabled;

        public EngineeringNumber Frequency => new EngineeringNumber(_settings.Frequency, "Hz");

        public EngineeringNumber Amplitude => new EngineeringNumber(_settings.Amplitude, "Vpp");

        public ICommand NextFrequency { get; }

        public ICommand PreviousFrequency { get; }

        public ICommand NextAmplitude { get; }

        public ICommand PreviousAmplitude { get; }

        public ICommand ShowPanel { get; }

        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            // Private setter: only the panel link callback changes the open state.
            private set => SetProperty(ref _isPanelOpen, value);
        }

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before disposing the children, so a late Changed event does not
                // refresh a tile that is being torn down.
                _settings.Changed -= OnChanged;
                _panel.Dispose();
                _frequency.Dispose();
                _amplitude.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
