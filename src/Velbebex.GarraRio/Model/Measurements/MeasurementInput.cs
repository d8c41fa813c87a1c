using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// What one measurement is computed from: the samples of its source (and second source), the
    /// sample interval, the part of the trace to use and the crossing thresholds.
    /// </summary>
    public class MeasurementInput
    {
        public MeasurementInput(double[] samples, double sampleInterval)
        {
            Samples = samples ?? Array.Empty<double>();
            SampleInterval = sampleInterval;
            End = Samples.Length;
        }

        public double[] Samples { get; }

        /// <summary>Samples of the second channel, for two-channel measurements.</summary>
        public double[] SecondSamples { get; set; }

        /// <summary>Seconds between samples.</summary>
        public double SampleInterval { get; }

        /// <summary>First sample used (between-rulers scope), inclusive.</summary>
        public int Start { get; set; }

        /// <summary>Last sample used, exclusive.</summary>
        public int End { get; set; }

        /// <summary>Low threshold as a fraction of the amplitude (0.1 or 0.2).</summary>
        public double LowThresholdFraction { get; set; } = 0.1;

        /// <summary>Hysteresis as a fraction of the amplitude, around the mid level.</summary>
        public double HysteresisFraction { get; set; } = 0.015;

        /// <summary>An absolute mid level (ruler threshold) to use instead of the automatic one.</summary>
        public double? LevelOverride { get; set; }

        /// <summary>Highest harmonic counted by total harmonic distortion.</summary>
        public int HighestHarmonic { get; set; } = 9;

        /// <summary>Bins either side of a spectrum peak counted as the peak.</summary>
        public int PeakSpan { get; set; } = 3;

        /// <summary>Level in dB below which a harmonic counts as noise.</summary>
        public double HarmonicNoiseFloor { get; set; } = -100;

        /// <summary>Bins either side of each harmonic searched for its peak.</summary>
        public int HarmonicSearchRange { get; set; } = 5;

        /// <summary>Window function for spectrum measurements.</summary>
        public WindowFunction Window { get; set; } = WindowFunction.Hann;

        /// <summary>Whether a phase is given as 0 to 360° instead of ±180°.</summary>
        public bool PhaseFrom0To360 { get; set; }

        /// <summary>Clamps Start and End into the samples and returns the count.</summary>
        public int Count
        {
            get
            {
                int s = Math.Max(0, Math.Min(Start, Samples.Length));
                int e = Math.Max(s, Math.Min(End, Samples.Length));
                return e - s;
            }
        }

        public MeasurementInput Slice(int start, int end)
        {
            return new MeasurementInput(Samples, SampleInterval)
            {
                SecondSamples = SecondSamples,
                Start = start,
                End = end,
                LowThresholdFraction = LowThresholdFraction,
                HysteresisFraction = HysteresisFraction,
                LevelOverride = LevelOverride,
                HighestHarmonic = HighestHarmonic,
                PeakSpan = PeakSpan,
                HarmonicNoiseFloor = HarmonicNoiseFloor,
                HarmonicSearchRange = HarmonicSearchRange,
                Window = Window,
                PhaseFrom0To360 = PhaseFrom0To360
            };
        }
    }
}
