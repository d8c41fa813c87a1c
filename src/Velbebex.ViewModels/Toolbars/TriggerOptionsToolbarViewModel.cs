/*
 * Builds the toolbar summary of the trigger over the TriggerSettings held by its base class.
 * Read-only properties expose mode, type, direction, thresholds in the source unit, pre-trigger
 * and source colour, while commands step threshold 1 and toggle the trigger options panel. The
 * channel model comes from the constructor or, when none is passed, from the IoC container if it
 * is registered, and it may stay null. IsPanelOpen follows the options panel service, so it also
 * turns false when another panel replaces this one.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Triggers;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The trigger summary on the toolbar: source in its colour, threshold(s), pre-trigger, type,
    /// mode and direction; the plus/minus buttons step threshold 1 and a click opens the panel.
    /// </summary>
    public class TriggerOptionsToolbarViewModel : TriggerSettingsViewModelBase
    {
        /// <summary>
        /// Used only when the source has no matching channel; index 0 is the default for empty or
        /// out-of-range sources.
        /// </summary>
        private static readonly uint[] FallbackColours = { 0x1E5AFF, 0xE61E1E, 0x1EA01E, 0xD2B400 };
        private readonly ChannelSettingsModel _channels;
        private readonly IDisposable _panelSubscription;
        private TriggerOptionsPanelViewModel _panel;
        private bool _isPanelOpen;

        public TriggerOptionsToolbarViewModel(TriggerSettings settings = null, ChannelSettingsModel channels = null) : base(settings)
        {
            _channels = channels ?? (VelbebexIoC.Default.IsRegistered<ChannelSettingsModel>() ? VelbebexIoC.Default.Resolve<ChannelSettingsModel>() : null);
            PreviousThreshold = new RelayCommand(() => StepThreshold(-1));
            NextThreshold = new RelayCommand(() => StepThreshold(1));
            ShowPanel = new RelayCommand(TogglePanel);
            // The comparison uses reference identity, so IsPanelOpen is true only while the
            // service shows this exact panel instance.
            _panelSubscription = OptionsPanelService.Instance.CurrentViewModelChanged.Subscribe(
                current => IsPanelOpen = current != null && ReferenceEquals(current, _panel));
        }

        /// <summary>Raised by <see cref="ShowPanel"/> after the trigger panel is opened or closed.</summary>
        public event EventHandler PanelRequested;

        public ICommand PreviousThreshold { get; }

        public ICommand NextThreshold { get; }

        public ICommand ShowPanel { get; }

        /// <summary>True while the options panel shows the trigger panel (the summary shows selected).</summary>
        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            set => SetProperty(ref _isPanelOpen, value);
        }

        public bool Available => Settings.IsAvailable;

        public bool IsTriggerOn => Settings.Mode != TriggerMode.None;

        public TriggerMode Mode => Settings.Mode;

        public TriggerType Type => Settings.EffectiveType;

        public ReactiveTriggerThresholdDirection Direction => Settings.Direction;

        public bool HasThreshold2 => Settings.HasThreshold2;

        public bool IsDigitalTrigger => Settings.EffectiveType == TriggerType.Digital;

        public bool IsLogicTrigger => Settings.EffectiveType == TriggerType.Logic;

        /// <summary>True when the source is a digital channel, which has no analog threshold.</summary>
        public bool SourceIsDigital => Settings.Source != null && Settings.Source.StartsWith("D", StringComparison.Ordinal) && Settings.Source.Length > 1;

        public string Source => Settings.Source;

        public EngineeringNumber Threshold1 => new EngineeringNumber(Settings.Threshold1, Settings.SourceUnit);

        public EngineeringNumber Threshold2 => new EngineeringNumber(Settings.Threshold2, Settings.SourceUnit);

        /// <summary>The pre-trigger, in percent.</summary>
        public EngineeringNumber Offset => new EngineeringNumber(Settings.PreTrigger, "%");

        /// <summary>The colour of the source channel.</summary>
        public Color Color
        {
            get
            {
                ChannelSettings channel = _channels?.Channels.FirstOrDefault(c => c.Letter == Settings.Source);
                uint colour;
                if (channel != null)
                {
                    colour = channel.Colour;
                }
                else
                {
                    // Without a matching channel, the first letter picks the colour: source "B"
                    // gives index 1 and "D0" gives index 3, while anything below A or past the end
                    // of the table falls back to index 0.
                    int index = string.IsNullOrEmpty(Settings.Source) ? 0 : Settings.Source[0] - 'A';
                    colour = FallbackColours[index >= 0 && index < FallbackColours.Length ? index : 0];
                }
                // Red, green and blue are taken from bits 16 to 23, 8 to 15 and 0 to 7; anything
                // above bit 23 is dropped.
                return Color.FromArgb((int)((colour >> 16) & 0xFF), (int)((colour >> 8) & 0xFF), (int)(colour & 0xFF));
            }
        }

        /// <summary>Opens the trigger options panel, or closes it when it is open.</summary>
        private void TogglePanel()
        {
            // The panel is created on first use and recreated after disposal, so the same instance
            // is reused across toggles while it lives.
            if (_panel == null || _panel.IsDisposed)
            {
                _panel = new TriggerOptionsPanelViewModel(Settings);
            }
            // The service's Toggle decides whether to open or close the panel; PanelRequested
            // fires in either case.
            OptionsPanelService.Instance.Toggle(_panel);
            PanelRequested?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the subscription first stops service notifications from setting
                // IsPanelOpen during teardown.
                _panelSubscription.Dispose();
                _panel?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void StepThreshold(int direction)
        {
            // Stepping does nothing while the trigger is unavailable.
            if (!IsAvailable)
            {
                return;
            }
            // Threshold 1 moves in steps of one fiftieth of the source range and is first snapped
            // to that grid. With a range of 10 the step is 0.2, so 1.05 rounds to 5 steps and Next
            // stores 6 steps, which is 1.2.
            double step = Settings.SourceRange / 50.0;
            Settings.Threshold1 = (Math.Round(Settings.Threshold1 / step) + direction) * step;
        }
    }
}
