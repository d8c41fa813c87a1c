using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// One captured waveform: the scaled samples of each analog channel (null for a disabled
    /// channel), the sample interval, the trigger point and the capture time.
    /// </summary>
    public sealed class CaptureBuffer
    {
        public CaptureBuffer(float[][] samples, ChannelCaptureSettings[] channels, double sampleInterval, int triggerIndex, double triggerTime, DateTime captureTime)
        {
            Samples = samples;
            Channels = channels;
            SampleInterval = sampleInterval;
            TriggerIndex = triggerIndex;
            TriggerTime = triggerTime;
            CaptureTime = captureTime;
        }

        /// <summary>Samples[channel][index] in the channel's unit after probe scaling; null when disabled.</summary>
        public float[][] Samples { get; }

        /// <summary>One digital word per sample (bit n = pin Dn), or null when the device has no digital inputs.</summary>
        public ushort[] Digital { get; set; }

        /// <summary>The channel settings this buffer was captured with.</summary>
        public ChannelCaptureSettings[] Channels { get; }

        public double SampleInterval { get; }

        /// <summary>Index of the trigger sample (0 when untriggered).</summary>
        public int TriggerIndex { get; }

        /// <summary>Device time of the trigger, seconds.</summary>
        public double TriggerTime { get; }

        public DateTime CaptureTime { get; }

        /// <summary>
        /// Marks other areas put on the buffer, e.g. <see cref="MaskFailureTag"/> when a mask test
        /// failed on it; the waveform navigator can show only the buffers with a mark.
        /// </summary>
        public ISet<string> Tags { get; } = new HashSet<string>();

        public const string MaskFailureTag = "MaskFailures";

        /// <summary>1-based number assigned by the store.</summary>
        public int Number { get; internal set; }

        public int SampleCount
        {
            get
            {
                foreach (var s in Samples)
                {
                    if (s != null) return s.Length;
                }

                return 0;
            }
        }

        public double Duration => SampleCount * SampleInterval;
    }
}
