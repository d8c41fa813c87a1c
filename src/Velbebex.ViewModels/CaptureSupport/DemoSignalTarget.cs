using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>
    /// The demo channel being edited in the demo signals panel, and its signal settings. Raises
    /// <see cref="Changed"/> when the channel, the device or any of its settings change.
    /// </summary>
    internal sealed class DemoSignalTarget
    {
        private readonly CaptureSession _session;
        private int _channel;
        private DemoSignalSettings _watched;

        public DemoSignalTarget(CaptureSession session)
        {
            _session = session;
            _session.Devices.DeviceChanged += (s, e) => Rewatch();
            Rewatch();
        }

        public event EventHandler Changed;

        public CaptureSession Session => _session;

        /// <summary>Index of the channel edited (0 = A).</summary>
        public int Channel
        {
            get => _channel;
            set
            {
                if (_channel == value) return;
                _channel = value;
                Rewatch();
            }
        }

        public string[] ChannelLetters => _session.Devices.Info?.AnalogChannels.ToArray() ?? new string[0];

        /// <summary>The settings of the channel edited; null with no demo device.</summary>
        public DemoSignalSettings Current
        {
            get
            {
                var signals = _session.DemoSignals;
                return _channel >= 0 && _channel < signals.Count ? signals[_channel] : null;
            }
        }

        private void Rewatch()
        {
            if (_watched != null) _watched.Changed -= OnSettingChanged;
            _watched = Current;
            if (_watched != null) _watched.Changed += OnSettingChanged;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void OnSettingChanged(object sender, EventArgs e) => Changed?.Invoke(this, EventArgs.Empty);
    }
}
