using System;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Watches the captured buffers (their channel DSP already applied by the capture engine): keeps
    /// each channel's latest DC level, peak (volts at the input) and period for zero offset and auto
    /// setup, and steps the range of channels in Auto mode.
    /// </summary>
    public sealed class ChannelSignalMonitor : IDisposable
    {
        private readonly ChannelSettingsModel _model;
        private readonly CaptureEngine _engine;
        private readonly double?[] _dc;
        private readonly double?[] _peak;
        private readonly double?[] _period;

        public ChannelSignalMonitor(ChannelSettingsModel model, CaptureEngine engine)
        {
            _model = model;
            _engine = engine;
            _dc = new double?[model.Channels.Count];
            _peak = new double?[model.Channels.Count];
            _period = new double?[model.Channels.Count];
            _model.MeasureDcLevel = i => i >= 0 && i < _dc.Length ? _dc[i] : null;
            _model.MeasurePeakLevel = i => i >= 0 && i < _peak.Length ? _peak[i] : null;
            _model.MeasurePeriod = i => i >= 0 && i < _period.Length ? _period[i] : null;
            _engine.BufferCaptured += OnBufferCaptured;
        }

        /// <summary>Runs an action on the UI thread (range changes reach the views); inline when unset.</summary>
        public Action<Action> MainThread { get; set; }

        private void OnBufferCaptured(object sender, CaptureBuffer buffer) => Observe(buffer);

        /// <summary>Takes one buffer: input levels are recovered by undoing the probe's scaling, inversion and offset (which carries the zero correction).</summary>
        public void Observe(CaptureBuffer buffer)
        {
            for (var ch = 0; ch < _dc.Length && ch < buffer.Samples.Length; ch++)
            {
                var data = buffer.Samples[ch];
                var s = buffer.Channels != null && ch < buffer.Channels.Length ? buffer.Channels[ch] : null;
                // A frequency-counting channel's samples are frequencies, not levels.
                if (data == null || data.Length == 0 || s == null || s.ProbeScale == 0 || _model.Channels[ch].FrequencyCounting)
                {
                    _dc[ch] = null;
                    _peak[ch] = null;
                    _period[ch] = null;
                    continue;
                }

                double sum = 0;
                double peak = 0;
                foreach (var sample in data)
                {
                    var v = _model.Channels[ch].ScaleInput(sample);
                    if (s.Invert) v = -v;
                    // OffsetVolts already holds the analog offset less the zero correction.
                    v -= s.OffsetVolts;
                    sum += v;
                    peak = Math.Max(peak, Math.Abs(v));
                }

                _dc[ch] = sum / data.Length;
                _peak[ch] = peak;
                _period[ch] = Period(data, buffer.SampleInterval);
                if (_model.Channels[ch].Mode == ChannelMode.Auto)
                {
                    var channelIndex = ch;
                    var peakVolts = peak;
                    if (MainThread != null) MainThread(() => _model.AutoRange(channelIndex, peakVolts));
                    else _model.AutoRange(channelIndex, peakVolts);
                }
            }
        }

        /// <summary>
        /// The mean time between rising crossings of the mid level (with a tenth of the swing as
        /// hysteresis), or null with fewer than two crossings or a flat signal.
        /// </summary>
        public static double? Period(float[] data, double sampleInterval)
        {
            float min = float.MaxValue, max = float.MinValue;
            foreach (var v in data)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }

            var band = (max - min) / 10;
            if (!(band > 0)) return null;
            var mid = (max + min) / 2;
            int first = -1, last = -1, count = 0;
            var low = false;
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] < mid - band) low = true;
                else if (low && data[i] > mid + band)
                {
                    low = false;
                    if (first < 0) first = i;
                    else count++;
                    last = i;
                }
            }

            return count > 0 ? (last - first) * sampleInterval / count : (double?)null;
        }

        public void Dispose() => _engine.BufferCaptured -= OnBufferCaptured;
    }
}
