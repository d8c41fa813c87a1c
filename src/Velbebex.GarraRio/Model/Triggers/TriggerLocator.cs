using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// The capture engine's trigger seam: finds the trigger in each block by the trigger settings,
    /// only where a buffer with the pre-trigger share before the trigger (moved later by the
    /// delay) fits in the block, and carries the holdoff over to the next blocks by device time.
    /// Channel n of the block is source "A" + n.
    /// </summary>
    public sealed class TriggerLocator : ITriggerLocator
    {
        private readonly TriggerSettings _settings;
        private readonly TriggerFinder _finder;
        private volatile int _singleBuffers;
        private double _holdoffEnd = double.NegativeInfinity;

        public TriggerLocator(TriggerSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _finder = new TriggerFinder(settings);
            _settings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TriggerSettings.Mode))
                {
                    Rearm();
                }
            };
        }

        /// <summary>Raised when Single mode has captured its buffer (one per segment); the capture should stop.</summary>
        public event EventHandler SingleCaptureCompleted;

        /// <summary>Number of blocks kept without a trigger in Auto mode since the last trigger.</summary>
        public int AutoTriggeredBlocks { get; private set; }

        public int Segments => _settings.Segments;

        /// <summary>Lets Single mode capture its buffer again (when a capture starts).</summary>
        public void Rearm()
        {
            _singleBuffers = 0;
            _holdoffEnd = double.NegativeInfinity;
        }

        public int FindTrigger(CaptureBlock block, int bufferLength)
        {
            if (_settings.Mode == TriggerMode.Single && _singleBuffers >= _settings.Segments)
            {
                // Single mode has its buffer: later blocks are dropped until the capture restarts.
                return -1;
            }
            if (block == null || block.SampleCount == 0)
            {
                return -1;
            }
            bufferLength = Math.Max(1, Math.Min(bufferLength, block.SampleCount));
            int preTrigger = (int)Math.Round(bufferLength * _settings.PreTrigger / 100.0);
            if (_settings.Mode == TriggerMode.None)
            {
                return preTrigger;
            }
            int delay = _settings.DelayEnabled ? (int)Math.Round(_settings.Delay / block.SampleInterval) : 0;
            int start = Math.Max(0, preTrigger - delay);
            int last = block.SampleCount - bufferLength + preTrigger - delay;
            int notBefore = double.IsNegativeInfinity(_holdoffEnd) ? 0 : (int)Math.Ceiling((_holdoffEnd - block.StartTime) / block.SampleInterval);
            int index = _finder.FindFirst(ToSampleBlock(block), start, notBefore);
            if (index >= 0 && index <= last)
            {
                AutoTriggeredBlocks = 0;
                if (_settings.HoldoffEnabled)
                {
                    _holdoffEnd = block.StartTime + index * block.SampleInterval + _settings.Holdoff;
                }
                if (_settings.Mode == TriggerMode.Single && ++_singleBuffers >= _settings.Segments)
                {
                    SingleCaptureCompleted?.Invoke(this, EventArgs.Empty);
                }
                return index;
            }
            if (_settings.Mode == TriggerMode.Auto)
            {
                // Auto: the timeout has passed once a buffer's time is spent without a trigger, so
                // the block is kept untriggered.
                AutoTriggeredBlocks++;
                return preTrigger;
            }
            return -1;
        }

        public int BufferStart(int triggerIndex, int bufferLength, double sampleInterval)
        {
            return _settings.Mode == TriggerMode.None
                ? 0
                : _finder.BufferStart(triggerIndex, bufferLength, sampleInterval);
        }

        /// <summary>The block's channels by source name ("A", "B", ...), in volts, and its digital words.</summary>
        public static TriggerSampleBlock ToSampleBlock(CaptureBlock block)
        {
            Dictionary<string, double[]> analog = new Dictionary<string, double[]>();
            for (int ch = 0; ch < block.Samples.Length; ch++)
            {
                float[] raw = block.Samples[ch];
                if (raw == null)
                {
                    continue;
                }
                double[] data = new double[raw.Length];
                for (int i = 0; i < raw.Length; i++)
                {
                    data[i] = raw[i];
                }
                analog[((char)('A' + ch)).ToString()] = data;
            }
            int[] digital = block.Digital == null ? null : Array.ConvertAll(block.Digital, w => (int)w);
            return new TriggerSampleBlock(block.SampleInterval, analog, digital);
        }
    }
}
