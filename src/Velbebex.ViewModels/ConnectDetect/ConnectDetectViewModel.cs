/*
 * Keeps one connect-detect indicator per analog channel of the current device and updates their
 * statuses from each captured buffer. The indicator list is filled once at construction and
 * rebuilt on each device change. Each buffer then judges channel i's samples with channel i's
 * probe scale. Both handlers hand their work to UiThread.Run and check IsDisposed inside, and
 * Dispose detaches them from the session.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>
    /// Connect-detect status per channel, judged from each new buffer: a disabled channel is
    /// Unavailable; a channel whose signal spans more than <see cref="ThresholdVolts"/> (peak to
    /// peak, at the input) or sits away from zero has a good connection; a flat trace at zero has none.
    /// </summary>
    public class ConnectDetectViewModel : ViewModelBase
    {
        public const double ThresholdVolts = 0.02;

        private readonly CaptureSession _session;

        public ConnectDetectViewModel(CaptureSession session)
        {
            _session = session;
            RatioChangeRequest = new RelayCommand(o =>
            {
                // Only a double parameter raises the event; any other parameter is ignored.
                if (o is double ratio) RatioChangeRequested?.Invoke(this, ratio);
            });
            _session.Devices.DeviceChanged += OnDeviceChanged;
            _session.Engine.BufferCaptured += OnBufferCaptured;
            FillChannels();
        }

        /// <summary>Raised when the view asks for its viewport's height ratio to change.</summary>
        public event EventHandler<double> RatioChangeRequested;

        public ObservableCollection<ConnectDetectChannelIndicatorViewModel> ChannelStatuses { get; } = new ObservableCollection<ConnectDetectChannelIndicatorViewModel>();

        public ICommand RatioChangeRequest { get; }

        /// <summary>The status a channel's samples show.</summary>
        public static ChannelConnectDetectStatus Judge(float[] samples, double probeScale)
        {
            // Null or empty samples give Unavailable, as for a channel missing from the buffer.
            if (samples == null || samples.Length == 0) return ChannelConnectDetectStatus.Unavailable;
            float min = samples[0], max = samples[0];
            double sum = 0;
            foreach (var v in samples)
            {
                if (v < min) min = v;
                if (v > max) max = v;
                sum += v;
            }

            // A zero probe scale is treated as 1 to avoid dividing by zero.
            double scale = probeScale == 0 ? 1 : probeScale;
            double span = (max - min) / scale;
            double mean = Math.Abs(sum / samples.Length / scale);
            // Example: samples 0.5, 0.52 and 0.51 at scale 10 give a span of 0.002 and a mean of
            // 0.051. The mean exceeds 0.02, so the result is GoodConnection. An all-zero trace
            // gives NoConnection.
            return span > ThresholdVolts || mean > ThresholdVolts
                ? ChannelConnectDetectStatus.GoodConnection
                : ChannelConnectDetectStatus.NoConnection;
        }

        private void FillChannels()
        {
            ChannelStatuses.Clear();
            var info = _session.Devices.Info;
            // With no device info the list stays empty, so buffers update nothing.
            if (info == null) return;
            foreach (var letter in info.AnalogChannels)
            {
                // Only the first character of each channel name is kept; an empty name shows '?'.
                ChannelStatuses.Add(new ConnectDetectChannelIndicatorViewModel(string.IsNullOrEmpty(letter) ? '?' : letter[0]));
            }
        }

        private void OnDeviceChanged(object sender, EventArgs e) => UiThread.Run(() =>
        {
            if (!IsDisposed) FillChannels();
        });

        private void OnBufferCaptured(object sender, CaptureBuffer buffer) => UiThread.Run(() =>
        {
            if (IsDisposed) return;
            for (int i = 0; i < ChannelStatuses.Count; i++)
            {
                // Indicators past the buffer's sample or channel arrays get null samples or a
                // scale of 1. Extra buffer channels beyond the indicator list are ignored.
                var samples = i < buffer.Samples.Length ? buffer.Samples[i] : null;
                double scale = i < buffer.Channels.Length ? buffer.Channels[i].ProbeScale : 1;
                ChannelStatuses[i].Status = Judge(samples, scale);
            }
        });

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.Devices.DeviceChanged -= OnDeviceChanged;
                _session.Engine.BufferCaptured -= OnBufferCaptured;
            }

            base.Dispose(disposing);
        }
    }
}
