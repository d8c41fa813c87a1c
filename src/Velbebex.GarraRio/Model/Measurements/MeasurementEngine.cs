/*
 * Defines every measurement as a MeasurementDefinition bound to a function of MeasurementInput,
 * and builds those functions from a few shared blocks. Compute looks a definition up by name and
 * turns guard failures, infinities and InvalidOperationException into NaN. Amplitude measurements
 * rest on Levels, a histogram estimate of the top and base levels. Timing measurements rest on
 * Crossings of a level with a hysteresis band, and spectrum measurements rest on Bins, a scaled
 * spectrum from Spectrum. Nothing is cached: each call recomputes its levels, crossings or
 * spectrum, and two-channel measurements build a second input with Second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// The catalogue of measurements and the signal arithmetic behind them. Every measurement works
    /// on <see cref="MeasurementInput"/>: the samples between Start and End and the sample interval.
    /// </summary>
    public static class MeasurementEngine
    {
        /// <summary>
        /// Each entry gives a name that Find matches ignoring case, a category, a unit string, the
        /// sort order within the category and the computing function. As a worked case, Thd is
        /// 100·sqrt(harmonic power / fundamental power), so harmonics carrying 1 % of the
        /// fundamental's power give 10 %.
        /// </summary>
        private static readonly List<MeasurementDefinition> _all = new List<MeasurementDefinition>
        {
            new MeasurementDefinition("Frequency", MeasurementKind.Basic, "Hz", 0, Frequency, usesThreshold: true),
            new MeasurementDefinition("Period", MeasurementKind.Basic, "s", 1, Period, usesThreshold: true),
            new MeasurementDefinition("DutyCycle", MeasurementKind.Basic, "%", 2, DutyCycle, usesThreshold: true),
            new MeasurementDefinition("Rms", MeasurementKind.Basic, "=", 3, Rms),
            new MeasurementDefinition("PeakToPeak", MeasurementKind.Basic, "=", 4, PeakToPeak),
            new MeasurementDefinition("Maximum", MeasurementKind.Basic, "=", 5, i => Window(i).Max()),
            new MeasurementDefinition("Minimum", MeasurementKind.Basic, "=", 6, i => Window(i).Min()),
            new MeasurementDefinition("Mean", MeasurementKind.Basic, "=", 7, Mean),

            new MeasurementDefinition("HighLevel", MeasurementKind.Amplitude, "=", 0, i => Levels(i).High),
            new MeasurementDefinition("LowLevel", MeasurementKind.Amplitude, "=", 1, i => Levels(i).Low),
            new MeasurementDefinition("Amplitude", MeasurementKind.Amplitude, "=", 2, i => Levels(i).High - Levels(i).Low),
            new MeasurementDefinition("AcRms", MeasurementKind.Amplitude, "=", 3, AcRms),
            new MeasurementDefinition("CrestFactor", MeasurementKind.Amplitude, "", 4, CrestFactor),
            new MeasurementDefinition("PositiveOvershoot", MeasurementKind.Amplitude, "%", 5, PositiveOvershoot),
            new MeasurementDefinition("NegativeOvershoot", MeasurementKind.Amplitude, "%", 6, NegativeOvershoot),

            new MeasurementDefinition("RiseTime", MeasurementKind.Time, "s", 0, i => EdgeTime(i, true), usesThreshold: true),
            new MeasurementDefinition("FallTime", MeasurementKind.Time, "s", 1, i => EdgeTime(i, false), usesThreshold: true),
            new MeasurementDefinition("HighPulseWidth", MeasurementKind.Time, "s", 2, i => PulseWidth(i, true), usesThreshold: true),
            new MeasurementDefinition("LowPulseWidth", MeasurementKind.Time, "s", 3, i => PulseWidth(i, false), usesThreshold: true),
            new MeasurementDefinition("RisingRate", MeasurementKind.Time, "=/s", 4, i => EdgeRate(i, true), usesThreshold: true),
            new MeasurementDefinition("FallingRate", MeasurementKind.Time, "=/s", 5, i => EdgeRate(i, false), usesThreshold: true),
            new MeasurementDefinition("EdgeCount", MeasurementKind.Time, "", 6, EdgeCount, usesThreshold: true),

            new MeasurementDefinition("FrequencyAtPeak", MeasurementKind.Spectrum, "Hz", 0, FrequencyAtPeak),
            new MeasurementDefinition("AmplitudeAtPeak", MeasurementKind.Spectrum, "=", 1, AmplitudeAtPeak),
            new MeasurementDefinition("TotalPower", MeasurementKind.Spectrum, "=²", 2, TotalPower),
            new MeasurementDefinition("Thd", MeasurementKind.Spectrum, "%", 3, i => 100 * Math.Sqrt(HarmonicPower(i) / FundamentalPower(i))),
            new MeasurementDefinition("ThdPlusN", MeasurementKind.Spectrum, "%", 4, i => 100 * Math.Sqrt(NoisePlusHarmonicPower(i) / FundamentalPower(i))),
            new MeasurementDefinition("Snr", MeasurementKind.Spectrum, "dB", 5, i => 10 * Math.Log10(FundamentalPower(i) / Math.Max(1e-300, NoisePlusHarmonicPower(i) - HarmonicPower(i)))),
            new MeasurementDefinition("Sinad", MeasurementKind.Spectrum, "dB", 6, i => 10 * Math.Log10(FundamentalPower(i) / Math.Max(1e-300, NoisePlusHarmonicPower(i)))),
            new MeasurementDefinition("Sfdr", MeasurementKind.Spectrum, "dB", 7, Sfdr),

            new MeasurementDefinition("Delay", MeasurementKind.MultiChannel, "s", 0, Delay, true, true),
            new MeasurementDefinition("Phase", MeasurementKind.MultiChannel, "°", 1, Phase, true, true),
            new MeasurementDefinition("FrequencyRatio", MeasurementKind.MultiChannel, "", 2,
                i => Frequency(i) / Frequency(Second(i)), true, true),

            new MeasurementDefinition("RealPower", MeasurementKind.Power, "W", 0, RealPower, true),
            new MeasurementDefinition("ApparentPower", MeasurementKind.Power, "VA", 1, i => Rms(i) * Rms(Second(i)), true),
            new MeasurementDefinition("PowerFactor", MeasurementKind.Power, "", 2, i => RealPower(i) / (Rms(i) * Rms(Second(i))), true),
            new MeasurementDefinition("Energy", MeasurementKind.Power, "J", 3, i => RealPower(i) * i.Count * i.SampleInterval, true),
        };

        /// <summary>Every measurement, in category then sort order.</summary>
        public static IReadOnlyList<MeasurementDefinition> All => _all;

        /// <summary>
        /// Sort order only ranks definitions within one category.
        /// </summary>
        public static IEnumerable<MeasurementDefinition> InCategory(MeasurementKind kind) =>
            _all.Where(d => d.Kind == kind).OrderBy(d => d.SortOrder);

        public static MeasurementDefinition Find(string name) =>
            _all.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Computes one measurement; NaN when it cannot be measured.</summary>
        public static double Compute(string name, MeasurementInput input)
        {
            var definition = Find(name);
            // At least two samples are needed. An unknown name or a null input also gives NaN
            // rather than an exception.
            if (definition == null || input == null || input.Count < 2) return double.NaN;
            if (definition.NeedsSecondChannel && input.SecondSamples == null) return double.NaN;
            try
            {
                double value = definition.Compute(input);
                // Infinite results, such as a ratio with a zero denominator, are reported as NaN
                // like other unmeasurable cases.
                return double.IsInfinity(value) ? double.NaN : value;
            }
            catch (InvalidOperationException)
            {
                // Enumerable.Max, Min, Average and First throw InvalidOperationException on an
                // empty sequence; such cases come out here as NaN.
                return double.NaN;
            }
        }

        // ---- samples and levels ----

        private static IEnumerable<double> Window(MeasurementInput i)
        {
            // A negative Start is treated as 0. Count samples are read from there, so Start plus
            // Count must stay within Samples.
            int s = Math.Max(0, i.Start);
            for (int k = 0; k < i.Count; k++) yield return i.Samples[s + k];
        }

        private static MeasurementInput Second(MeasurementInput i)
        {
            // Copies the settings listed here onto the second channel's samples. Settings not
            // listed, such as LevelOverride, keep whatever MeasurementInput's constructor gives
            // them.
            var second = new MeasurementInput(i.SecondSamples, i.SampleInterval)
            {
                Start = i.Start, End = i.End, LowThresholdFraction = i.LowThresholdFraction,
                HysteresisFraction = i.HysteresisFraction, HighestHarmonic = i.HighestHarmonic, Window = i.Window
            };
            return second;
        }

        public static double Mean(MeasurementInput i) => Window(i).Average();

        /// <summary>
        /// Includes the DC part: a constant 2 gives an Rms of 2, while AcRms gives 0.
        /// </summary>
        public static double Rms(MeasurementInput i) => Math.Sqrt(Window(i).Select(v => v * v).Average());

        public static double PeakToPeak(MeasurementInput i) => Window(i).Max() - Window(i).Min();

        public static double AcRms(MeasurementInput i)
        {
            double mean = Mean(i);
            return Math.Sqrt(Window(i).Select(v => (v - mean) * (v - mean)).Average());
        }

        private static double CrestFactor(MeasurementInput i)
        {
            double rms = Rms(i);
            // Peak absolute value divided by RMS; a sine gives about 1.414, and an all-zero window
            // gives NaN.
            return rms == 0 ? double.NaN : Window(i).Select(Math.Abs).Max() / rms;
        }

        /// <summary>The top and base levels: the modes of the upper and lower halves (histogram).</summary>
        public static (double High, double Low) Levels(MeasurementInput i)
        {
            double max = Window(i).Max(), min = Window(i).Min();
            // A flat window has no spread to bin, so its single value is both levels.
            if (max <= min) return (max, min);
            const int bins = 100;
            var histogram = new int[bins];
            foreach (var v in Window(i))
                histogram[Math.Min(bins - 1, (int)((v - min) / (max - min) * bins))]++;
            int lowBin = 0, highBin = bins - 1;
            // Each half keeps the most populated bin, starting from its extreme bin and replacing
            // only on a strictly larger count, so ties with the extreme keep the extreme.
            for (int b = 0; b < bins / 2; b++) if (histogram[b] > histogram[lowBin]) lowBin = b;
            for (int b = bins / 2; b < bins; b++) if (histogram[b] > histogram[highBin]) highBin = b;
            double width = (max - min) / bins;
            // A sine has no flat top: its histogram peaks sit at the extremes, so the levels are max and min.
            double low = min + (lowBin + 0.5) * width;
            double high = min + (highBin + 0.5) * width;
            // Bin centres are used except for an end bin, where the exact min or max replaces the
            // centre. With min 0 and max 10 the width is 0.1, and a low mode in bin 3 gives 0.35.
            if (lowBin == 0) low = min;
            if (highBin == bins - 1) high = max;
            return (high, low);
        }

        private static double PositiveOvershoot(MeasurementInput i)
        {
            var l = Levels(i);
            double amplitude = l.High - l.Low;
            // Overshoot is a percentage of the amplitude: levels 0 and 5 with a maximum of 5.5
            // give 10 %.
            return amplitude <= 0 ? double.NaN : 100 * (Window(i).Max() - l.High) / amplitude;
        }

        private static double NegativeOvershoot(MeasurementInput i)
        {
            var l = Levels(i);
            double amplitude = l.High - l.Low;
            return amplitude <= 0 ? double.NaN : 100 * (l.Low - Window(i).Min()) / amplitude;
        }

        // ---- crossings ----

        /// <summary>A crossing of the mid level: time in seconds from the first sample, and direction.</summary>
        public struct Crossing
        {
            public double Time;
            public bool Rising;
        }

        /// <summary>Mid-level crossings with hysteresis, interpolated between samples.</summary>
        public static List<Crossing> Crossings(MeasurementInput i, double level, double hysteresis)
        {
            // Crossings are taken against the thresholds level ± hysteresis/2.
            var result = new List<Crossing>();
            int s = Math.Max(0, i.Start);
            int n = i.Count;
            double upper = level + hysteresis / 2, lower = level - hysteresis / 2;
            // State starts at 0, so the first excursion beyond the band only sets the side and
            // records nothing. After that, a crossing is recorded each time the signal passes from
            // beyond one edge of the band to beyond the other; samples inside the band change
            // nothing. Example: level 0, hysteresis 0.2, samples -1, 0.05, 1 give one rising
            // crossing, detected at the sample 1.
            int state = 0; // -1 below, +1 above
            for (int k = 0; k < n; k++)
            {
                double v = i.Samples[s + k];
                if (v > upper && state != 1)
                {
                    if (state == -1) result.Add(new Crossing { Time = Interpolate(i, s, k, level), Rising = true });
                    state = 1;
                }
                else if (v < lower && state != -1)
                {
                    if (state == 1) result.Add(new Crossing { Time = Interpolate(i, s, k, level), Rising = false });
                    state = -1;
                }
            }

            return result;
        }

        private static double Interpolate(MeasurementInput i, int s, int k, double level)
        {
            // Walk back to the sample pair that straddles the level.
            int j = k;
            while (j > 0 && Math.Sign(i.Samples[s + j] - level) == Math.Sign(i.Samples[s + j - 1] - level)) j--;
            // j stops at the first step back where the sign relative to the level changes. If none
            // is found before the window start, the detecting sample's own time is used.
            if (j == 0) return k * i.SampleInterval;
            double a = i.Samples[s + j - 1], b = i.Samples[s + j];
            double f = b == a ? 0 : (level - a) / (b - a);
            // Linear interpolation between the straddling pair. Samples -1 at index 4 and 1 at
            // index 5 with level 0 give f 0.5 and a time of 4.5 sample intervals, measured from
            // the window start.
            return (j - 1 + f) * i.SampleInterval;
        }

        /// <summary>The mid level and hysteresis band used for timing.</summary>
        public static (double Level, double Hysteresis) Threshold(MeasurementInput i)
        {
            var l = Levels(i);
            double amplitude = l.High - l.Low;
            double level = i.LevelOverride ?? (l.High + l.Low) / 2;
            // The band is never narrower than 1e-12, so even a flat signal needs a real change to
            // register. LevelOverride moves the level, but the band width still follows the
            // measured amplitude.
            return (level, Math.Max(amplitude * i.HysteresisFraction, 1e-12));
        }

        private static List<Crossing> Crossings(MeasurementInput i)
        {
            var t = Threshold(i);
            return Crossings(i, t.Level, t.Hysteresis);
        }

        public static double Period(MeasurementInput i)
        {
            var rising = Crossings(i).Where(c => c.Rising).Select(c => c.Time).ToList();
            if (rising.Count < 2) return double.NaN;
            // Averages over all whole cycles between the first and last rising crossing: crossings
            // at 0.1, 0.3 and 0.5 s give 0.2 s.
            return (rising[rising.Count - 1] - rising[0]) / (rising.Count - 1);
        }

        public static double Frequency(MeasurementInput i)
        {
            double p = Period(i);
            return double.IsNaN(p) || p <= 0 ? double.NaN : 1.0 / p;
        }

        private static double DutyCycle(MeasurementInput i)
        {
            // Uses the mean high width and the mean period, each taken from its own pass over the
            // crossings.
            double high = PulseWidth(i, true), period = Period(i);
            return double.IsNaN(high) || double.IsNaN(period) ? double.NaN : 100 * high / period;
        }

        private static double PulseWidth(MeasurementInput i, bool high)
        {
            var c = Crossings(i);
            var widths = new List<double>();
            for (int k = 0; k + 1 < c.Count; k++)
                if (c[k].Rising == high) widths.Add(c[k + 1].Time - c[k].Time);
            return widths.Count == 0 ? double.NaN : widths.Average();
        }

        /// <summary>
        /// Counts crossings in both directions.
        /// </summary>
        private static double EdgeCount(MeasurementInput i) => Crossings(i).Count;

        /// <summary>Mean 10-90 % (or 20-80 %) transition time of the rising or falling edges.</summary>
        public static double EdgeTime(MeasurementInput i, bool rising)
        {
            var l = Levels(i);
            double amplitude = l.High - l.Low;
            if (amplitude <= 0) return double.NaN;
            // With LowThresholdFraction 0.1 the reference levels sit at 10 % and 90 % of the
            // amplitude. Each level gets its own crossing list with the same hysteresis.
            double lowLevel = l.Low + amplitude * i.LowThresholdFraction;
            double highLevel = l.High - amplitude * i.LowThresholdFraction;
            double hyst = amplitude * i.HysteresisFraction;
            var low = Crossings(i, lowLevel, hyst);
            var highC = Crossings(i, highLevel, hyst);
            var times = new List<double>();
            var starts = rising ? low : highC;
            var ends = rising ? highC : low;
            foreach (var start in starts.Where(c => c.Rising == rising))
            {
                // Pairs each start with the first same-direction end crossing at or after it.
                // FirstOrDefault gives a default crossing at time 0 when none exists, so the Any
                // check is what excludes unmatched starts.
                var end = ends.FirstOrDefault(c => c.Rising == rising && c.Time >= start.Time);
                if (end.Time >= start.Time && ends.Any(c => c.Rising == rising && c.Time >= start.Time))
                    times.Add(end.Time - start.Time);
            }

            return times.Count == 0 ? double.NaN : times.Average();
        }

        private static double EdgeRate(MeasurementInput i, bool rising)
        {
            var l = Levels(i);
            double t = EdgeTime(i, rising);
            // The span is the distance between the two reference levels: levels 0 and 5 with
            // fraction 0.1 give 4. Falling edges give a negative rate.
            double span = (l.High - l.Low) * (1 - 2 * i.LowThresholdFraction);
            return double.IsNaN(t) || t <= 0 ? double.NaN : (rising ? span : -span) / t;
        }

        private static double Delay(MeasurementInput i)
        {
            // FirstOrDefault gives time 0 when the first channel has no rising crossing; the Any
            // check below then returns NaN. The second channel's crossing must come at or after
            // the first's.
            var a = Crossings(i).FirstOrDefault(c => c.Rising);
            var second = Second(i);
            var bList = Crossings(second).Where(c => c.Rising && c.Time >= a.Time).ToList();
            if (!Crossings(i).Any(c => c.Rising) || bList.Count == 0) return double.NaN;
            return bList[0].Time - a.Time;
        }

        private static double Phase(MeasurementInput i)
        {
            double d = Delay(i), p = Period(i);
            if (double.IsNaN(d) || double.IsNaN(p) || p <= 0) return double.NaN;
            // Converts delay over period to degrees and wraps with %: a 0.25 ms delay at a 1 ms
            // period gives 90. A value of 300 becomes -60 unless PhaseFrom0To360 is set.
            double deg = 360 * d / p % 360;
            return deg > 180 && !i.PhaseFrom0To360 ? deg - 360 : deg;
        }

        private static double RealPower(MeasurementInput i)
        {
            int s = Math.Max(0, i.Start);
            double sum = 0;
            // The mean of the instantaneous product; SecondSamples must cover the same indices as
            // Samples.
            for (int k = 0; k < i.Count; k++) sum += i.Samples[s + k] * i.SecondSamples[s + k];
            return sum / i.Count;
        }

        // ---- spectrum ----

        private static double[] Bins(MeasurementInput i, out double binWidth)
        {
            // Bins are scaled so that sums of their squares are band powers.
            var bins = Spectrum.Compute(i.Samples, Math.Max(0, i.Start), i.Count, i.Window, out binWidth, i.SampleInterval);
            double scale = 1 / Math.Sqrt(Spectrum.NoiseBandwidth(i.Window, i.Count));
            for (int k = 0; k < bins.Length; k++) bins[k] *= scale;
            return bins;
        }

        private static double FrequencyAtPeak(MeasurementInput i)
        {
            var bins = Bins(i, out double width);
            int k = Spectrum.PeakBin(bins);
            // Parabolic interpolation of the peak between its neighbours.
            double offset = 0;
            if (k > 0 && k < bins.Length - 1)
            {
                double a = bins[k - 1], b = bins[k], c = bins[k + 1];
                double d = a - 2 * b + c;
                // A parabola through the peak and its neighbours. Bins 1, 2, 1 give an offset of
                // 0, while 1, 3, 2 give 0.5·(1−2)/(1−6+2) ≈ 0.167, placing the peak a sixth of a
                // bin above k. A peak at either end keeps offset 0.
                if (d != 0) offset = 0.5 * (a - c) / d;
            }

            return (k + offset) * width;
        }

        private static double AmplitudeAtPeak(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            int k = Spectrum.PeakBin(bins);
            // Returns the square root of the band power that Spectrum.BandPower reports around the
            // peak bin with PeakSpan.
            return Math.Sqrt(Spectrum.BandPower(bins, k, i.PeakSpan));
        }

        private static double TotalPower(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            return Spectrum.BandPower(bins, bins.Length / 2, bins.Length);
        }

        private static double FundamentalPower(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            return Spectrum.BandPower(bins, Spectrum.PeakBin(bins), i.PeakSpan);
        }

        private static double HarmonicPower(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            int f = Spectrum.PeakBin(bins);
            double p = 0;
            // Harmonics run from 2 up to HighestHarmonic and stop once h·f leaves the spectrum.
            for (int h = 2; h <= i.HighestHarmonic && h * f < bins.Length; h++)
            {
                // The harmonic's peak within the search range (so near that its band stays clear of the fundamental's and the next harmonics' bands); below the noise floor it is noise.
                int range = Math.Min(i.HarmonicSearchRange, Math.Max(0, (f - 1) / 2 - i.PeakSpan));
                int k = Enumerable.Range(h * f - range, 2 * range + 1).Where(b => b > 0 && b < bins.Length).OrderByDescending(b => bins[b]).First();
                double power = Spectrum.BandPower(bins, k, i.PeakSpan);
                // Power below HarmonicNoiseFloor in dB is left out. Zero power gives negative
                // infinity and is left out as well.
                if (10 * Math.Log10(power) >= i.HarmonicNoiseFloor) p += power;
            }

            return p;
        }

        private static double NoisePlusHarmonicPower(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            int f = Spectrum.PeakBin(bins);
            double all = Spectrum.BandPower(bins, bins.Length / 2, bins.Length);
            // Everything except the fundamental's band, floored at 0. Snr subtracts HarmonicPower
            // from this to leave only the noise.
            return Math.Max(0, all - Spectrum.BandPower(bins, f, i.PeakSpan));
        }

        private static double Sfdr(MeasurementInput i)
        {
            var bins = Bins(i, out _);
            int f = Spectrum.PeakBin(bins);
            double spur = 0;
            for (int k = 1; k < bins.Length; k++)
                if (Math.Abs(k - f) > i.PeakSpan) spur = Math.Max(spur, bins[k]);
            return spur <= 0 ? double.NaN : 20 * Math.Log10(bins[f] / spur);
        }
    }
}
