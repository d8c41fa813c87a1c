using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// The capture engine's trigger seam: finds the trigger in each block by the trigger settings.
    /// The search starts at the pre-trigger point (less the delay), so the pre-trigger share of
    /// the buffer lies before the trigger. Channel n of the block is source "A" + n.
    /// </summary>
    public sealed class TriggerLocator : ITriggerLocator
    {
        private readonly TriggerSettings _settings;
        private readonly TriggerFinder _finder;
        private volatile bool _singleDone;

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

        /// <summary>Raised when Single mode has captured its one buffer; the capture should stop.</summary>
        public event EventHandler SingleCaptureCompleted;

        /// <summary>Number of blocks kept without a trigger in Auto mode since the last trigger.</summary>
        public int AutoTriggeredBlocks { get; private set; }

        /// <summary>Lets Single mode capture its one buffer again (when a capture starts).</summary>
        public void Rearm()
        {
            _singleDone = false;
        }

        public int FindTrigger(CaptureBlock block)
        {
            if (_settings.Mode == TriggerMode.Single && _singleDone)
            {
                // Single mode has its buffer: later blocks are dropped until the capture restarts.
                return -1;
            }
            if (block == null || block.SampleCount == 0)
            {
                return -1;
            }
            int preTrigger = (int)Math.Round(block.SampleCount * _settings.PreTrigger / 100.0);
            if (_settings.Mode == TriggerMode.None)
            {
                return preTrigger;
            }
            int delay = _settings.DelayEnabled ? (int)Math.Round(_settings.Delay / block.SampleInterval) : 0;
            int start = Math.Max(0, preTrigger - delay);
            int index = _finder.FindFirst(ToSampleBlock(block), start);
            if (index >= 0)
            {
                AutoTriggeredBlocks = 0;
                if (_settings.Mode == TriggerMode.Single)
                {
                    _singleDone = true;
                    SingleCaptureCompleted?.Invoke(this, EventArgs.Empty);
                }
                return index;
            }
            if (_settings.Mode == TriggerMode.Auto)
            {
                // Auto: the timeout has passed once a block's time is spent without a trigger, so
                // the block is kept untriggered.
                AutoTriggeredBlocks++;
                return preTrigger;
            }
            return -1;
        }

        /// <summary>The block's channels by source name ("A", "B", ...), in volts.</summary>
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
            return new TriggerSampleBlock(block.SampleInterval, analog);
        }
    }
}
