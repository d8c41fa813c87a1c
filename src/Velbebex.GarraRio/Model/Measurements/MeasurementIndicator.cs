/*
 * Works out which sample interval and which horizontal levels the graph should mark for one
 * measurement, using its input window and computed value. It starts with the whole input window.
 * Only when the value is a number and the window holds at least two samples does it refine that.
 * Threshold-based measurements narrow to the first and last rising crossings and mark their level.
 * Level-type measurements mark the window's extremes, the top and base levels, or the value
 * itself.
 */
using System;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Where a measurement was taken in its last capture, for the graph's indicators: the measured
    /// interval (sample positions; for timing measurements the first to the last counted cycle
    /// edge) and the levels it used or found (threshold, maximum and minimum, ...).
    /// </summary>
    public sealed class MeasurementIndicator
    {
        public double StartIndex { get; private set; }
        public double EndIndex { get; private set; }
        public double[] Levels { get; private set; } = new double[0];

        public static MeasurementIndicator From(MeasurementDefinition definition, MeasurementInput input, double value)
        {
            // Start is clamped into 0..Samples.Length, so an out-of-range window still maps onto
            // the trace; EndIndex is start plus Count and is not clamped.
            int start = Math.Max(0, Math.Min(input.Start, input.Samples.Length));
            var indicator = new MeasurementIndicator { StartIndex = start, EndIndex = start + input.Count };
            if (input.Count < 2 || double.IsNaN(value)) return indicator;
            if (definition.UsesThreshold)
            {
                var threshold = MeasurementEngine.Threshold(input);
                var rising = MeasurementEngine.Crossings(input, threshold.Level, threshold.Hysteresis).Where(c => c.Rising).ToList();
                if (rising.Count >= 2)
                {
                    // Crossing times are divided by the sample interval to become sample offsets
                    // from the window start; with fewer than two rising crossings the whole window
                    // stays.
                    indicator.StartIndex = start + rising[0].Time / input.SampleInterval;
                    indicator.EndIndex = start + rising[rising.Count - 1].Time / input.SampleInterval;
                }

                var levels = MeasurementEngine.Levels(input);
                double amplitude = levels.High - levels.Low;
                // Rise and fall times mark two reference levels inset from base and top by
                // LowThresholdFraction of the amplitude: base 0 V, top 5 V and fraction 0.1 give
                // 0.5 V and 4.5 V.
                indicator.Levels = definition.Name == "RiseTime" || definition.Name == "FallTime"
                    ? new[] { levels.Low + amplitude * input.LowThresholdFraction, levels.High - amplitude * input.LowThresholdFraction }
                    : new[] { threshold.Level };
            }
            else if (definition.Unit == "=" && (definition.Kind == MeasurementKind.Basic || definition.Kind == MeasurementKind.Amplitude))
            {
                var window = new ArraySegment<double>(input.Samples, start, input.Count);
                switch (definition.Name)
                {
                    case "PeakToPeak":
                        indicator.Levels = new[] { window.Max(), window.Min() };
                        break;
                    case "Amplitude":
                        var levels = MeasurementEngine.Levels(input);
                        indicator.Levels = new[] { levels.High, levels.Low };
                        break;
                    // AC RMS leaves Levels empty, so only the interval edges are drawn.
                    case "AcRms":
                        break;
                    default:
                        indicator.Levels = new[] { value };
                        break;
                }
            }

            return indicator;
        }
    }
}
