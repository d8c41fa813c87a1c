using System;
using System.ComponentModel;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Helpers.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// One channel of the probe-mismatch dialog: the probe the file expects, the probe it will get
    /// here (which can be re-picked from the probe chooser), and how they match.
    /// </summary>
    public class ProbeMismatchItemViewModel : ViewModelBase
    {
        private readonly ChannelSettings _channel;
        private readonly ChannelSettings _choice;
        private int _popupCloseEventSource;

        public ProbeMismatchItemViewModel(ChannelSettingsModel model, ChannelSettings channel, ProbeDefinition expected, bool expectedChannelEnabled)
        {
            _channel = channel;
            Expected = expected;
            ExpectedChannelEnabled = expectedChannelEnabled;
            var best = ProbeMatcher.FindBest(model.ProbeLibrary, expected);
            _choice = new ChannelSettings(channel.Index, () => model.DeviceRanges, best ?? expected ?? model.ProbeLibrary.DefaultProbe, channel.Colour);
            Missing = best == null;
            ChannelProbeOptionViewModel = new ChannelProbeOptionViewModel(model.ProbeLibrary, _choice);
            _choice.PropertyChanged += OnChoiceChanged;
        }

        public ProbeDefinition Expected { get; }

        /// <summary>No probe of the library matched; the file's definition is used.</summary>
        public bool Missing { get; private set; }

        /// <summary>The probe the channel will get.</summary>
        public ProbeDefinition Chosen => _choice.Probe;

        public string Channel => _channel.Letter;

        public Color Color => ChannelValues.ToColor(_channel.Colour);

        public ProbeMatchItemState State => Missing ? ProbeMatcher.Classify(Expected, null) : ProbeMatcher.Classify(Expected, _choice.Probe);

        public string ExpectedLongNameResourceId => "{}" + (Expected?.Name ?? string.Empty);

        public string ExpectedImageResourceId => HardwareGroupLocalizations.ToImageResourceString(Expected?.HardwareGroup ?? Interfaces.Probes.HardwareGroup.Custom);

        public bool ExpectedChannelEnabled { get; }

        public bool ExpectedAvailable => _channel.IsAvailable;

        public string ActualLongNameResourceId => Missing ? "Probes.ProbeMissing" : "{}" + _choice.Probe.Name;

        public string ActualImageResourceId => HardwareGroupLocalizations.ToImageResourceString(_choice.Probe.HardwareGroup);

        public bool ActualChannelEnabled => _channel.IsEnabled || ExpectedChannelEnabled;

        public bool ActualAvailable => _channel.IsAvailable;

        /// <summary>The probe chooser shown in the item's popup.</summary>
        public ChannelProbeOptionViewModel ChannelProbeOptionViewModel { get; }

        public bool Enabled => _channel.IsAvailable;

        /// <summary>Changes each time a probe is picked, which closes the popup.</summary>
        public int PopupCloseEventSource
        {
            get => _popupCloseEventSource;
            private set => SetProperty(ref _popupCloseEventSource, value);
        }

        /// <summary>Puts the chosen probe (or the file's own when missing) on the channel.</summary>
        public void Apply(ProbeLibrary library)
        {
            if (Missing && Expected != null)
            {
                library.AddLoaded(Expected);
                _channel.Probe = Expected;
            }
            else
            {
                _channel.Probe = _choice.Probe;
            }
        }

        private void OnChoiceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ChannelSettings.Probe)) return;
            Missing = false;
            RaisePropertiesChanged(nameof(State), nameof(Chosen), nameof(ActualLongNameResourceId), nameof(ActualImageResourceId));
            PopupCloseEventSource++;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _choice.PropertyChanged -= OnChoiceChanged;
                ChannelProbeOptionViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
