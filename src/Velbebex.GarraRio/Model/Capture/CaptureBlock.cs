using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>One block of samples as the device returns it: volts per analog channel.</summary>
    public sealed class CaptureBlock
    {
        public CaptureBlock(float[][] samples, double sampleIntervalSeconds, double startTimeSeconds, DateTime captureTime)
        {
            Samples = samples;
            SampleInterval = sampleIntervalSeconds;
            StartTime = startTimeSeconds;
            CaptureTime = captureTime;
        }

        /// <summary>Samples[channel][index], volts at the input.</summary>
        public float[][] Samples { get; }

        public double SampleInterval { get; }

        /// <summary>Device time of the first sample, seconds since the device was opened.</summary>
        public double StartTime { get; }

        public DateTime CaptureTime { get; }

        /// <summary>One digital word per sample (bit n = pin Dn: port 0 in bits 0-7, port 1 in 8-15), or null.</summary>
        public ushort[] Digital { get; set; }

        public int SampleCount => Samples.Length == 0 ? 0 : Samples[0].Length;
    }
}
