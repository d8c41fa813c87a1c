/*
 * Drives one channel tile. It reads ChannelSettings for the name, colour, range and tags, steps
 * the range with the arrow commands, and opens the channel's options panel on click. Channel
 * property changes arrive in OnChannelChanged and are mapped to the tile properties that depend on
 * them. The ChannelSettingsModel supplies the device resolution and records which channel's panel
 * is open. When an IOptionsPanelService is registered, the tile follows the service's current
 * panel to set IsPanelOpen and reuses one panel view model; without the service, a click only
 * records the channel index. Dispose drops both subscriptions and the panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The channel tile: name in the channel colour, the range or Off, the tags (coupling, probe,
    /// bandwidth, bits, DSP, offset, deskew, inverted, zero), arrows that step the range, and a click
    /// that opens the channel's options panel.
    /// </summary>
    public class ChannelGroupViewModel : ChannelViewModelBase
    {
        /// <summary>
        /// The shared model is watched for DeviceResolutionBits and receives OpenChannelIndex when
        /// the panel is toggled.
        /// </summary>
        private readonly ChannelSettingsModel _model;
        /// <summary>
        /// Created on the first open and reused until it reports IsDisposed; disposed together with
        /// the tile.
        /// </summary>
        private ChannelOptionsPanelViewModel _panel;
        /// <summary>
        /// Null when no panel service was registered at construction.
        /// </summary>
        private IDisposable _panelSubscription;
        private bool _isPanelOpen;
        private bool _highlight;

        public ChannelGroupViewModel(ChannelSettingsModel model, ChannelSettings channel)
            : base(channel)
        {
            _model = model;
            // Both arrows are enabled only while the channel is enabled. Their CanExecute is
            // re-queried on Mode and IsEnabled changes.
            Previous = new RelayCommand(() => Channel.StepRange(-1), () => Channel.IsEnabled);
            Next = new RelayCommand(() => Channel.StepRange(+1), () => Channel.IsEnabled);
            ShowPanel = new RelayCommand(OpenPanel);
            _model.PropertyChanged += OnModelChanged;
            // The subscription is made only here, so if no service is registered at construction,
            // IsPanelOpen stays false for the life of the tile.
            if (VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
            {
                // True only when the shown panel is a channel panel for this same channel; any
                // other panel, or none, clears the flag.
                _panelSubscription = PanelService.CurrentViewModelChanged.Subscribe(vm =>
                    IsPanelOpen = vm is ChannelOptionsPanelViewModel p && p.Channel == Channel);
            }
        }

        /// <summary>
        /// Resolved on each access rather than kept in a field.
        /// </summary>
        private static IOptionsPanelService PanelService => VelbebexIoC.Default.Resolve<IOptionsPanelService>();

        public string ChannelName => Channel.Name;

        public Color Color => ChannelValues.ToColor(Channel.Colour);

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public ICommand ShowPanel { get; }

        public Range<EngineeringNumber> CurrentRange => ChannelValues.Range(Channel.CurrentRange);

        public bool IsEnabled => Channel.IsEnabled;

        public Coupling Coupling => Channel.Coupling;

        public bool IsDataInverted => Channel.IsInverted;

        /// <summary>DSP (low-pass filter or resolution enhancement) acts on the channel.</summary>
        public bool IsFilterEnabled => Channel.IsDspActive;

        public bool IsBwFilterEnabled => Channel.BandwidthLimit;

        /// <summary>
        /// A fixed label for the single limit that the bandwidth option offers.
        /// </summary>
        public string BwValue => "20 MHz";

        /// <summary>Draws the bandwidth tag highlighted (the limit came from the probe).</summary>
        public bool Highlight
        {
            get => _highlight;
            // Set from outside; nothing in this class changes the flag.
            set => SetProperty(ref _highlight, value);
        }

        public bool IsZeroOffsetActive => Channel.IsZeroOffsetActive;

        /// <summary>The analog offset in the probe's unit.</summary>
        public EngineeringNumber AnalogOffset =>
            ChannelValues.Number(Channel.AnalogOffsetVolts * ChannelValues.ProbeGain(Channel), Channel.Unit);

        /// <summary>
        /// Deskew enabled with a zero shift shows no tag: IsDeskewEnabled true and DeskewSeconds 0
        /// gives false.
        /// </summary>
        public bool IsDeskewEnabled => Channel.IsDeskewEnabled && Channel.DeskewSeconds != 0;

        public string DeskewSymbol => "\u0394t";

        public string ProbeName => Channel.Probe?.ShortName ?? string.Empty;

        /// <summary>The probe tag shows for every probe but the plain x1.</summary>
        public bool IsSoftwareProbeNameVisible => !ProbeIsVelbebexConnect && Channel.Probe != null && Channel.Probe.Id != "x1";

        /// <summary>
        /// Any non-empty connected probe name counts as a connected probe and hides the software
        /// probe tag.
        /// </summary>
        public bool ProbeIsVelbebexConnect => !string.IsNullOrEmpty(Channel.ConnectedProbeName);

        public string VelbebexConnectProbe => Channel.ConnectedProbeName ?? string.Empty;

        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            private set => SetProperty(ref _isPanelOpen, value);
        }

        public bool IsChannelAvailable => Channel.IsAvailable;

        /// <summary>
        /// Only two states result: None for an available channel, Hard otherwise.
        /// </summary>
        public ChannelUnavailableStatus ChannelUnavailableStatus =>
            Channel.IsAvailable ? ChannelUnavailableStatus.None : ChannelUnavailableStatus.Hard;

        /// <summary>
        /// Requires both an enabled channel and at least one enhancement bit.
        /// </summary>
        public bool IsResolutionVisible => Channel.IsEnabled && Channel.ResolutionEnhancementBits > 0;

        public bool IsResEnhanceEnabled => Channel.ResolutionEnhancementBits > 0;

        /// <summary>
        /// Pairs the device bits with device plus enhancement bits: 12 device bits and 2
        /// enhancement bits give 12 and 14.
        /// </summary>
        public ChannelResolution ChannelResolution =>
            new ChannelResolution(_model.DeviceResolutionBits, _model.DeviceResolutionBits + Channel.ResolutionEnhancementBits);

        /// <summary>The tile is usable: the channel exists and is not blocked.</summary>
        public bool FullyEnabled => Channel.IsAvailable;

        private void OpenPanel()
        {
            // Without the service, a click only records this channel as open, and nothing toggles.
            if (!VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
            {
                _model.OpenChannelIndex = Channel.Index;
                return;
            }

            // A disposed panel is replaced, so the service is never handed a disposed view model
            // from here.
            if (_panel == null || _panel.IsDisposed) _panel = new ChannelOptionsPanelViewModel(_model, Channel);
            PanelService.Toggle(_panel);
            // IsPanelOpen is read after Toggle, so it holds whatever the service subscription set
            // during the toggle. When it is false, -1 is written.
            _model.OpenChannelIndex = IsPanelOpen ? Channel.Index : -1;
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DeviceResolutionBits matters here, because it feeds ChannelResolution.
            if (e.PropertyName == nameof(ChannelSettingsModel.DeviceResolutionBits)) RaisePropertyChanged(nameof(ChannelResolution));
        }

        protected override void OnChannelChanged(string propertyName)
        {
            // Each channel property name raises the tile properties computed from it; names not
            // listed raise nothing.
            switch (propertyName)
            {
                case nameof(ChannelSettings.Name):
                    RaisePropertyChanged(nameof(ChannelName));
                    break;
                case nameof(ChannelSettings.Colour):
                    RaisePropertyChanged(nameof(Color));
                    break;
                case nameof(ChannelSettings.Ranges):
                case nameof(ChannelSettings.RangeIndex):
                case nameof(ChannelSettings.CurrentRange):
                    RaisePropertyChanged(nameof(CurrentRange));
                    break;
                case nameof(ChannelSettings.Mode):
                case nameof(ChannelSettings.IsEnabled):
                    // Previous and Next depend on IsEnabled, so their CanExecute is re-queried
                    // here as well.
                    RaisePropertiesChanged(nameof(IsEnabled), nameof(IsResolutionVisible));
                    ((RelayCommand)Previous).RaiseCanExecuteChanged();
                    ((RelayCommand)Next).RaiseCanExecuteChanged();
                    break;
                case nameof(ChannelSettings.Coupling):
                    RaisePropertyChanged(nameof(Coupling));
                    break;
                case nameof(ChannelSettings.IsInverted):
                    RaisePropertyChanged(nameof(IsDataInverted));
                    break;
                case nameof(ChannelSettings.LowPassEnabled):
                case nameof(ChannelSettings.ResolutionEnhancementBits):
                    // Both properties refresh the DSP tag and every resolution property together.
                    RaisePropertiesChanged(nameof(IsFilterEnabled), nameof(IsResolutionVisible), nameof(IsResEnhanceEnabled), nameof(ChannelResolution));
                    break;
                case nameof(ChannelSettings.BandwidthLimit):
                    RaisePropertyChanged(nameof(IsBwFilterEnabled));
                    break;
                case nameof(ChannelSettings.IsZeroOffsetActive):
                    RaisePropertyChanged(nameof(IsZeroOffsetActive));
                    break;
                case nameof(ChannelSettings.AnalogOffsetVolts):
                case nameof(ChannelSettings.Probe):
                case nameof(ChannelSettings.KFactor):
                    // AnalogOffset multiplies by the probe gain, so probe changes refresh it along
                    // with the probe tag.
                    RaisePropertiesChanged(nameof(AnalogOffset), nameof(ProbeName), nameof(IsSoftwareProbeNameVisible));
                    break;
                case nameof(ChannelSettings.DeskewSeconds):
                case nameof(ChannelSettings.IsDeskewEnabled):
                    RaisePropertyChanged(nameof(IsDeskewEnabled));
                    break;
                case nameof(ChannelSettings.ConnectedProbeName):
                    // A connected probe hides the software probe tag, so that tag's visibility is
                    // raised with the connection properties.
                    RaisePropertiesChanged(nameof(ProbeIsVelbebexConnect), nameof(VelbebexConnectProbe), nameof(IsSoftwareProbeNameVisible));
                    break;
                case nameof(ChannelSettings.IsAvailable):
                    RaisePropertiesChanged(nameof(IsChannelAvailable), nameof(ChannelUnavailableStatus), nameof(FullyEnabled));
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the model, ends the service subscription if there is one, and
                // disposes any panel this tile created.
                _model.PropertyChanged -= OnModelChanged;
                _panelSubscription?.Dispose();
                _panel?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
