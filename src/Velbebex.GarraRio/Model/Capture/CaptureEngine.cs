using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.Interfaces.DalDefinitions.Probes;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The capture loop. While running it repeatedly asks the current device for a block at the
    /// timebase's interval and count, finds the trigger through <see cref="ITriggerLocator"/>,
    /// scales each enabled channel by its settings, and adds the buffer to the
    /// <see cref="BufferStore"/>. At a streaming timebase (see <see cref="TimebaseModel.IsStreaming"/>)
    /// the samples arrive over the buffer's collection time.
    /// </summary>
    public sealed class CaptureEngine : IDisposable
    {
        private readonly DeviceController _device;
        private readonly TimebaseModel _timebase;
        private readonly BufferStore _store;
        private readonly object _lock = new object();
        private Thread _thread;
        private volatile bool _running;
        private ProbePowerState _powerState;
        private int[] _tripped = new int[0];

        public CaptureEngine(DeviceController device, TimebaseModel timebase, BufferStore store)
        {
            _device = device;
            _timebase = timebase;
            _store = store;
            _device.DeviceChanged += (s, e) =>
            {
                if (_device.State == DeviceState.Lost || _device.Device == null) Stop();
            };
        }

        /// <summary>Raised when running starts or stops.</summary>
        public event EventHandler RunningChanged;

        /// <summary>Raised on the capture thread after each buffer is stored.</summary>
        public event EventHandler<CaptureBuffer> BufferCaptured;

        /// <summary>Raised when a capture fails (e.g. the device went away).</summary>
        public event EventHandler<Exception> CaptureFailed;

        /// <summary>Raised on the capture thread when the device reports a new supply state.</summary>
        public event EventHandler<ProbePowerState> PowerStateChanged;

        /// <summary>Raised on the capture thread with the tripped channels when another 50 Ω input trips.</summary>
        public event EventHandler<int[]> OvervoltageTripped;

        public ITriggerLocator TriggerLocator { get; set; } = new NoTriggerLocator();

        public IChannelSettingsSource Channels { get; set; } = new DefaultChannelSettingsSource();

        /// <summary>Shortest time between blocks, so that fast timebases do not flood the UI.</summary>
        public TimeSpan MinimumBlockPeriod { get; set; } = TimeSpan.FromMilliseconds(50);

        public bool IsRunning => _running;

        public bool CanRun => _device.Device != null && _device.State == DeviceState.Open;

        public void Start()
        {
            lock (_lock)
            {
                if (_running || !CanRun) return;
                _running = true;
                TriggerLocator?.Rearm();
                _thread = new Thread(Loop) { IsBackground = true, Name = "Capture" };
                _thread.Start();
            }

            RunningChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            Thread thread;
            lock (_lock)
            {
                if (!_running) return;
                _running = false;
                thread = _thread;
                _thread = null;
            }

            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }

            RunningChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Toggle()
        {
            if (_running) Stop(); else Start();
        }

        /// <summary>
        /// Captures now and stores the buffer (one per segment); the last one, or null when there
        /// is no device or no trigger.
        /// </summary>
        public CaptureBuffer CaptureOnce() => Capture(false);

        private CaptureBuffer Capture(bool stream)
        {
            var device = _device.Device;
            if (device == null) return null;

            int channelCount = device.Info.AnalogChannels.Count;
            var settings = new ChannelCaptureSettings[channelCount];
            int enabled = 0;
            for (int i = 0; i < channelCount; i++)
            {
                settings[i] = Channels.GetChannelSettings(i) ?? new ChannelCaptureSettings();
                if (settings[i].Enabled) enabled++;
            }

            var conditions = device as IDeviceConditions;
            for (int i = 0; i < channelCount; i++)
            {
                conditions?.SetFiftyOhm(i, settings[i].FiftyOhm);
                conditions?.SetBandwidthLimit(i, settings[i].BandwidthLimit);
            }

            _timebase.EnabledChannels = Math.Max(1, enabled);
            var locator = TriggerLocator ?? new NoTriggerLocator();
            int count = _timebase.SampleCount;
            CaptureBuffer buffer = null;
            for (int segment = 0; segment < Math.Max(1, locator.Segments); segment++)
            {
                // Two buffers' worth is read, so the buffer can be cut out with its trigger at the
                // pre-trigger point.
                var block = device.GetBlock(count * 2, _timebase.SampleInterval, _timebase.ResolutionBits);
                int trigger = locator.FindTrigger(block, count);
                if (trigger < 0) continue;
                (device as ISignalGeneratorOutput)?.ScopeTriggered(block, trigger);

                int start = Math.Max(0, Math.Min(block.SampleCount - count, locator.BufferStart(trigger, count, block.SampleInterval)));
                buffer = Scale(Crop(block, start, count), settings, trigger - start);
                if (!stream) _store.Add(buffer);
                else if (!Stream(buffer)) break;
                BufferCaptured?.Invoke(this, buffer);
            }

            if (conditions != null) ReportConditions(conditions, channelCount);
            return buffer;
        }

        /// <summary>The count samples of each channel from start on.</summary>
        public static CaptureBlock Crop(CaptureBlock block, int start, int count)
        {
            var samples = new float[block.Samples.Length][];
            for (int ch = 0; ch < samples.Length; ch++)
            {
                var raw = block.Samples[ch];
                samples[ch] = new float[Math.Max(0, Math.Min(count, raw.Length - start))];
                Array.Copy(raw, start, samples[ch], 0, samples[ch].Length);
            }

            ushort[] digital = null;
            if (block.Digital != null)
            {
                digital = new ushort[Math.Max(0, Math.Min(count, block.Digital.Length - start))];
                Array.Copy(block.Digital, start, digital, 0, digital.Length);
            }

            return new CaptureBlock(samples, block.SampleInterval, block.StartTime + start * block.SampleInterval, block.CaptureTime) { Digital = digital };
        }

        /// <summary>
        /// Applies each channel's settings to the raw volts: AC coupling removes the mean, the
        /// offset is added, the value is clipped to the range, inverted if asked, then goes through
        /// the probe's scaling; the channel's DSP comes last. Disabled channels get null.
        /// </summary>
        public static CaptureBuffer Scale(CaptureBlock block, ChannelCaptureSettings[] settings, int triggerIndex)
        {
            var samples = new float[settings.Length][];
            for (int ch = 0; ch < settings.Length && ch < block.Samples.Length; ch++)
            {
                var s = settings[ch];
                if (!s.Enabled) continue;
                var raw = block.Samples[ch];
                double mean = 0;
                if (s.AcCoupled && raw.Length > 0)
                {
                    foreach (var v in raw) mean += v;
                    mean /= raw.Length;
                }

                var data = new float[raw.Length];
                double range = s.RangeVolts;
                for (int i = 0; i < raw.Length; i++)
                {
                    double v = raw[i] - mean + s.OffsetVolts;
                    if (v > range) v = range;
                    else if (v < -range) v = -range;
                    if (s.Invert) v = -v;
                    data[i] = (float)(s.ScaleOutput?.Invoke(v) ?? v * s.ProbeScale);
                }

                s.Process?.Invoke(data, block.SampleInterval);
                samples[ch] = data;
            }

            return new CaptureBuffer(samples, settings, block.SampleInterval, triggerIndex,
                block.StartTime + triggerIndex * block.SampleInterval, block.CaptureTime) { Digital = block.Digital };
        }

        /// <summary>
        /// Lets the buffer's samples arrive over its collection time, as in streaming mode: with
        /// <see cref="TimebaseModel.PreviousBufferMode"/> or a spectrum (computed from whole samples) the store
        /// gets the buffer when it is full (the previous one stays on show), otherwise at once, its samples
        /// not yet arrived NaN, and shows it growing. False when the capture stops first.
        /// </summary>
        private bool Stream(CaptureBuffer buffer)
        {
            bool live = !_timebase.PreviousBufferMode && _timebase.Instrument != InstrumentKind.Spectrum;
            var full = live ? buffer.Samples.Select(s => (float[])s?.Clone()).ToArray() : null;
            if (live)
            {
                foreach (var s in buffer.Samples)
                {
                    for (int i = 0; s != null && i < s.Length; i++) s[i] = float.NaN;
                }

                _store.Add(buffer);
            }

            int n = buffer.SampleCount, arrived = 0;
            var clock = Stopwatch.StartNew();
            while (_running && arrived < n)
            {
                Thread.Sleep(MinimumBlockPeriod);
                int now = (int)Math.Min(n, clock.Elapsed.TotalSeconds / buffer.SampleInterval);
                if (!live) { arrived = now; continue; }
                for (int ch = 0; ch < full.Length; ch++)
                {
                    if (full[ch] != null) Array.Copy(full[ch], arrived, buffer.Samples[ch], arrived, now - arrived);
                }

                arrived = now;
                _store.NotifyGrown();
            }

            if (arrived < n) return false;
            if (!live) _store.Add(buffer);
            return true;
        }

        /// <summary>Re-arms the device's tripped inputs; a trip after this is reported again.</summary>
        public void ResetOvervoltage()
        {
            (_device.Device as IDeviceConditions)?.ResetTrips();
            _tripped = new int[0];
        }

        /// <summary>Raises <see cref="PowerStateChanged"/> on a new supply state and <see cref="OvervoltageTripped"/> when another input trips.</summary>
        private void ReportConditions(IDeviceConditions conditions, int channelCount)
        {
            var power = conditions.PowerState;
            if (power != _powerState)
            {
                _powerState = power;
                PowerStateChanged?.Invoke(this, power);
            }

            var tripped = Enumerable.Range(0, channelCount).Where(conditions.IsTripped).ToArray();
            bool more = tripped.Except(_tripped).Any();
            _tripped = tripped;
            if (more) OvervoltageTripped?.Invoke(this, tripped);
        }

        private void Loop()
        {
            while (_running)
            {
                var started = DateTime.UtcNow;
                try
                {
                    Capture(_timebase.IsStreaming);
                }
                catch (Exception ex)
                {
                    _running = false;
                    _device.ReportLost();
                    CaptureFailed?.Invoke(this, ex);
                    RunningChanged?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // A block takes at least its own collection time, as on the real device.
                var period = TimeSpan.FromSeconds(Math.Min(_timebase.CollectionTime, 5));
                if (period < MinimumBlockPeriod) period = MinimumBlockPeriod;
                var wait = period - (DateTime.UtcNow - started);
                while (_running && wait > TimeSpan.Zero)
                {
                    var step = wait < TimeSpan.FromMilliseconds(50) ? wait : TimeSpan.FromMilliseconds(50);
                    Thread.Sleep(step);
                    wait -= step;
                }
            }
        }

        public void Dispose() => Stop();
    }
}
