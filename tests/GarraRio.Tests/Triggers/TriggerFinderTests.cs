/*
 * Feeds TriggerFinder synthetic sample blocks at 1 µs per sample and checks the indices that
 * FindAll returns for edge, holdoff, pulse-width, logic and window triggers. Sine and Block build
 * the channel arrays and wrap them with the shared Interval, keyed by channel name. The expected
 * indices come from the shape of each waveform and are traced in the comments. The last test
 * checks that the digital pattern cell's view model refuses characters it does not accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Xunit;

namespace GarraRio.Tests.Triggers
{
    public class TriggerFinderTests
    {
        /// <summary>
        /// Seconds per sample, used both by each block and to turn sample counts into times, as in
        /// Holdoff = 150 * Interval.
        /// </summary>
        private const double Interval = 1e-6;

        // A phase that puts the minimum of a 100-sample period half a sample before sample 0, so
        // no sample falls exactly on a crossing.
        private const double HalfSampleBeforeMinimum = -Math.PI / 2 + Math.PI / 100;

        /// <summary>
        /// Sample i is amplitude * sin(2πi / samplesPerPeriod + phase).
        /// </summary>
        private static double[] Sine(int count, double amplitude, int samplesPerPeriod, double phase = 0)
        {
            return Enumerable.Range(0, count).Select(i => amplitude * Math.Sin(2 * Math.PI * i / samplesPerPeriod + phase)).ToArray();
        }

        private static TriggerSampleBlock Block(params (string Name, double[] Samples)[] channels)
        {
            // ToDictionary throws if two channels share a name.
            return new TriggerSampleBlock(Interval, channels.ToDictionary(c => c.Name, c => c.Samples));
        }

        [Fact]
        public void A_rising_edge_at_zero_volts_on_a_sine_finds_each_upward_crossing()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Source = "A", Threshold1 = 0, Hysteresis = 0.05 };
            settings.SetType(TriggerType.SimpleEdge);
            // Starts near -90 degrees, so the first upward crossing is a quarter period in.
            double[] sine = Sine(1000, 1.0, 100, HalfSampleBeforeMinimum);

            IReadOnlyList<int> found = new TriggerFinder(settings).FindAll(Block(("A", sine)));

            // Sample i is at angle 2πi/100 - π/2 + π/100, which reaches zero at i = 24.5. Sample
            // 24 is therefore below zero and sample 25 at or above it, and the pattern repeats
            // every 100 samples.
            Assert.Equal(new[] { 25, 125, 225, 325, 425, 525, 625, 725, 825, 925 }, found);
            Assert.All(found, i => Assert.True(sine[i] >= 0 && sine[i - 1] < 0));
        }

        [Fact]
        public void Holdoff_longer_than_the_period_skips_triggers()
        {
            // No type is set, so the settings' default type is used; the 150-sample holdoff is
            // longer than the 100-sample period.
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Threshold1 = 0, HoldoffEnabled = true, Holdoff = 150 * Interval };
            double[] sine = Sine(1000, 1.0, 100, HalfSampleBeforeMinimum);

            IReadOnlyList<int> found = new TriggerFinder(settings).FindAll(Block(("A", sine)));

            // Every other crossing falls inside the 150-sample holdoff after the one before.
            Assert.Equal(new[] { 25, 225, 425, 625, 825 }, found);
        }

        [Fact]
        public void A_pulse_width_greater_than_qualifier_fires_only_on_the_wide_pulses()
        {
            // Narrow (10 samples) and wide (40 samples) positive pulses, alternately.
            var samples = new List<double>();
            // Layout: low 0–29, narrow 30–39, low 40–69, wide 70–109, low 110–139, narrow 140–149,
            // low 150–179, wide 180–219, low 220–249. PulseTime1 is 20 samples, between the two
            // widths, and the expected indices are the first low samples after the wide pulses.
            for (int n = 0; n < 4; n++)
            {
                samples.AddRange(Enumerable.Repeat(0.0, 30));
                samples.AddRange(Enumerable.Repeat(1.0, n % 2 == 0 ? 10 : 40));
            }
            samples.AddRange(Enumerable.Repeat(0.0, 30));
            var settings = new TriggerSettings
            {
                Mode = TriggerMode.Repeat,
                Threshold1 = 0.5,
                Condition = TriggerCondition.GreaterThan,
                PulseTime1 = 20 * Interval
            };
            settings.SetType(TriggerType.PulseWidth);

            IReadOnlyList<int> found = new TriggerFinder(settings).FindAll(Block(("A", samples.ToArray())));

            // Wide pulses start at 70 and 180 and end 40 samples later.
            Assert.Equal(new[] { 110, 220 }, found);
        }

        [Fact]
        public void A_logic_and_of_two_sources_fires_only_where_both_hold()
        {
            // A is high from 20 to 59 and B from 40 to 49 and from 80 on. Both are high only from
            // 40 to 49, and at 80 A is already low, so GoesTrue fires once, at 40. The 1.5
            // threshold lies midway between the 0 and 3 levels.
            double[] a = Enumerable.Range(0, 100).Select(i => i >= 20 && i < 60 ? 3.0 : 0.0).ToArray();
            double[] b = Enumerable.Range(0, 100).Select(i => (i >= 40 && i < 50) || i >= 80 ? 3.0 : 0.0).ToArray();
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, LogicOperation = LogicOperation.And, LogicDirection = LogicTriggerDirection.GoesTrue };
            settings.SetType(TriggerType.Logic);
            settings.SetLogicSourceIncluded("A", true);
            settings.SetLogicSourceIncluded("B", true);
            foreach (LogicTriggerSource source in settings.LogicSources)
            {
                source.Threshold1 = 1.5;
            }

            IReadOnlyList<int> found = new TriggerFinder(settings).FindAll(Block(("A", a), ("B", b)));

            Assert.Equal(new[] { 40 }, found);
        }

        [Fact]
        public void A_window_trigger_uses_both_thresholds()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Threshold1 = -0.5, Threshold2 = 0.5, Hysteresis = 0 };
            settings.SetType(TriggerType.Window);
            settings.Direction = ReactiveTriggerThresholdDirection.Exit;
            // With no phase, ±0.5 is passed at 30° and 210°, which are samples 8.33 and 58.33 of
            // this single 100-sample period. The re-entries near 150° and 330° are entries, not
            // exits, so they are not counted.
            double[] sine = Sine(100, 1.0, 100);

            IReadOnlyList<int> found = new TriggerFinder(settings).FindAll(Block(("A", sine)));

            // Leaves the window above 0.5 near 30 degrees and below -0.5 near 210 degrees.
            Assert.Equal(2, found.Count);
            Assert.True(sine[found[0]] > 0.5 && sine[found[1]] < -0.5);
        }

        [Fact]
        public void An_invalid_digital_pattern_character_is_refused()
        {
            var settings = new TriggerSettings();
            var cell = new DigitalTriggerEntryItemViewModel(settings, 3);

            cell.BinaryEntry = "1";
            // "7" is refused, so the cell and the pattern keep the "1" set just before it.
            cell.BinaryEntry = "7";

            Assert.Equal("1", cell.BinaryEntry);
            Assert.Equal('1', settings.DigitalPattern[3]);
            // TrySetEntry reports a refusal by returning false.
            Assert.False(cell.TrySetEntry("Q"));
        }
    }
}
