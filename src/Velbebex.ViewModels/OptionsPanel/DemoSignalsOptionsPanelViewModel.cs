/*
 * Lets the user tune the demo signals of a capture session. Every child view model shares one
 * DemoSignalTarget built over the session, so they all work on the same target and its Channel.
 * The panel itself only shows that channel's colour, reading it from the engine's channel settings
 * and refreshing it when the target raises Changed.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.DemoSignals;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The demo signals panel: pick a channel, then its wave type, frequency, amplitude, offset
    /// and rotational speed. The changes go to the demo device, so they show on the graph.
    /// </summary>
    public class DemoSignalsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly DemoSignalTarget _target;

        public DemoSignalsOptionsPanelViewModel(CaptureSession session)
        {
            _session = session;
            // Created and owned here rather than passed in, so only this panel's children share
            // it.
            _target = new DemoSignalTarget(session);
            ChannelSelectionViewModel = new DemoSignalsChannelSelectionViewModel(_target);
            WaveTypeViewModel = new DemoSignalsWaveTypeViewModel(_target);
            FrequencyViewModel = new DemoSignalsFrequencyViewModel(_target);
            AmplitudeViewModel = new DemoSignalsAmplitudeViewModel(_target);
            OffsetViewModel = new DemoSignalsOffsetViewModel(_target);
            RotationalSpeedViewModel = new DemoSignalsRotationalSpeedViewModel(_target);
            _target.Changed += OnChanged;
        }

        public DemoSignalsChannelSelectionViewModel ChannelSelectionViewModel { get; }

        public DemoSignalsWaveTypeViewModel WaveTypeViewModel { get; }

        public DemoSignalsFrequencyViewModel FrequencyViewModel { get; }

        public DemoSignalsAmplitudeViewModel AmplitudeViewModel { get; }

        public DemoSignalsOffsetViewModel OffsetViewModel { get; }

        public DemoSignalsRotationalSpeedViewModel RotationalSpeedViewModel { get; }

        /// <summary>The colour of the channel being edited.</summary>
        public Color SelectedChannelColour
        {
            get
            {
                // A channel with no settings falls back to the fixed 0x1E64FF.
                uint rgb = _session.Engine.Channels.GetChannelSettings(_target.Channel)?.Colour ?? 0x1E64FF;
                // The low 24 bits are split into red, green and blue bytes, and any high byte is
                // dropped: 0x123456 gives red 18, green 52 and blue 86.
                return Color.FromArgb((int)((rgb >> 16) & 0xFF), (int)((rgb >> 8) & 0xFF), (int)(rgb & 0xFF));
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // The notification goes through UiThread.Run, and a panel disposed before it runs
            // raises nothing.
            UiThread.Run(() =>
            {
                if (!IsDisposed) RaisePropertyChanged(nameof(SelectedChannelColour));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _target.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
