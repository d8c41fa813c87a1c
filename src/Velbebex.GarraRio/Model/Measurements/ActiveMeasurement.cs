using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// A measurement shown in the table: what it measures, on which channels, with which settings,
    /// and its statistics. <see cref="Update"/> computes it from one capture.
    /// </summary>
    public class ActiveMeasurement
    {
        public ActiveMeasurement(MeasurementDefinition definition, int channelIndex)
        {
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            ChannelIndex = channelIndex;
            SecondChannelIndex = channelIndex == 0 ? 1 : 0;
        }

        public MeasurementDefinition Definition { get; }
        public int ChannelIndex { get; set; }
        public int SecondChannelIndex { get; set; }
        public MeasurementScope Scope { get; set; } = MeasurementScope.WholeTrace;

        /// <summary>Low threshold fraction: 0.1 for 10/90, 0.2 for 20/80.</summary>
        public double LowThresholdFraction { get; set; } = 0.1;

        /// <summary>Hysteresis in percent of the amplitude.</summary>
        public double HysteresisPercent { get; set; } = 1.5;

        /// <summary>Whether the ruler level replaces the automatic mid level.</summary>
        public bool UseRulerThreshold { get; set; }

        /// <summary>The level of the channel's signal ruler, set from the rulers before each capture is measured.</summary>
        public double? RulerLevel { get; set; }
        public int HighestHarmonic { get; set; } = 9;

        /// <summary>Bins either side of a spectrum peak counted as the peak.</summary>
        public int PeakSpan { get; set; } = 3;

        /// <summary>Level in dB below which a harmonic counts as noise.</summary>
        public double HarmonicNoiseFloor { get; set; } = -100;

        /// <summary>Bins either side of each harmonic searched for its peak.</summary>
        public int HarmonicSearchRange { get; set; } = 5;
        public WindowFunction Window { get; set; } = WindowFunction.Hann;

        /// <summary>Whether a phase shows as 0 to 360° instead of ±180°.</summary>
        public bool PhaseFrom0To360 { get; set; }

        /// <summary>Optional failure limits; a value outside them fails.</summary>
        public double? LowerLimit { get; set; }
        public double? UpperLimit { get; set; }

        public MeasurementStatistics Statistics { get; } = new MeasurementStatistics();

        /// <summary>The mark put on the capture buffers this measurement failed its limits on.</summary>
        public string FailureTag { get; } = "MeasurementFailures:" + Guid.NewGuid().ToString("N");

        /// <summary>Whether the graph shows this measurement's indicators (selected in the table).</summary>
        public bool IsIndicated { get; set; }

        /// <summary>Where the last capture was measured; replaced whole on each update.</summary>
        public MeasurementIndicator Indicator { get; private set; }

        public event EventHandler Updated;

        /// <summary>
        /// Computes the value from a capture. rulerStart/rulerEnd are sample indices of the time
        /// rulers, used when Scope is BetweenRulers.
        /// </summary>
        public double Update(double[] samples, double[] secondSamples, double sampleInterval, int? rulerStart = null, int? rulerEnd = null)
        {
            var input = new MeasurementInput(samples, sampleInterval)
            {
                SecondSamples = secondSamples,
                LowThresholdFraction = LowThresholdFraction,
                HysteresisFraction = HysteresisPercent / 100.0,
                LevelOverride = UseRulerThreshold ? RulerLevel : null,
                HighestHarmonic = HighestHarmonic,
                PeakSpan = PeakSpan,
                HarmonicNoiseFloor = HarmonicNoiseFloor,
                HarmonicSearchRange = HarmonicSearchRange,
                Window = Window,
                PhaseFrom0To360 = PhaseFrom0To360
            };
            if (Scope == MeasurementScope.BetweenRulers && rulerStart.HasValue && rulerEnd.HasValue)
            {
                input.Start = Math.Min(rulerStart.Value, rulerEnd.Value);
                input.End = Math.Max(rulerStart.Value, rulerEnd.Value);
            }

            double value = MeasurementEngine.Compute(Definition.Name, input);
            Indicator = MeasurementIndicator.From(Definition, input, value);
            bool? passed = null;
            if (LowerLimit.HasValue || UpperLimit.HasValue)
                passed = !double.IsNaN(value) && (!LowerLimit.HasValue || value >= LowerLimit) && (!UpperLimit.HasValue || value <= UpperLimit);
            Statistics.Add(value, passed);
            Updated?.Invoke(this, EventArgs.Empty);
            return value;
        }

        public void ResetStatistics()
        {
            Statistics.Reset();
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
