/*
 * Checks measurements from computation up to what the panels show: the Add panel with
 * ProcessCapture, statistics over several captures, ruler-bounded scope, spectrum windows, THD,
 * time rulers, DeepMeasure cycles and capture-limited logging. Samples come from Sine, which by
 * default gives 10,000 samples at 1 µs, 10 ms of a 1 kHz wave, so one cycle is 1000 samples.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Measurements;
using Xunit;

namespace GarraRio.Tests.Measurements
{
    public class MeasurementEngineTests
    {
        private const double SampleInterval = 1e-6;

        /// <summary>A 1 kHz sine of the given peak-to-peak amplitude, 10 ms at 1 MS/s.</summary>
        private static double[] Sine(double peakToPeak = 2, double frequency = 1000, int count = 10000) =>
            Enumerable.Range(0, count).Select(i => peakToPeak / 2 * Math.Sin(2 * Math.PI * frequency * i * SampleInterval)).ToArray();

        private static double Measure(string name, double[] samples) =>
            MeasurementEngine.Compute(name, new MeasurementInput(samples, SampleInterval));

        [Fact]
        public void A_1kHz_2Vpp_sine_added_from_the_panel_measures_1kHz_2Vpp_and_0_707V_rms()
        {
            // The Add panel's tiles on channel A, as a user picks them; then one capture.
            var model = new MeasurementsModel();
            var panel = new MeasurementsSelectionViewModel(model);
            foreach (var name in new[] { "Frequency", "PeakToPeak", "Rms" })
                panel.BasicMeasurements.Single(t => t.Name == name).AddMeasurementCommand.Execute(null);
            // One channel, so every added measurement is on channel index 0.
            model.ProcessCapture(new[] { Sine() }, SampleInterval);

            // The RMS of a 2 Vpp sine is 1 / √2 ≈ 0.707 V, inside 0.70 to 0.714.
            var values = model.Measurements.ToDictionary(m => m.Definition.Name, m => m.Statistics.Value);
            Assert.InRange(values["Frequency"], 995, 1005);
            Assert.InRange(values["PeakToPeak"], 1.99, 2.01);
            Assert.InRange(values["Rms"], 0.70, 0.714);
            Assert.All(model.Measurements, m => Assert.Equal(0, m.ChannelIndex));
            // The first measurement is Frequency, about 1000 Hz, and its tile text is expected to
            // start with 1.
            Assert.StartsWith("1", new MeasurementLozengeViewModel(model, model.Measurements[0]).Value);
        }

        [Fact]
        public void Statistics_over_three_captures_give_their_min_max_and_mean()
        {
            var model = new MeasurementsModel();
            var m = model.Add("PeakToPeak", 0);
            // Peak-to-peak values 1, 2 and 3 give minimum 1, maximum 3 and mean (1 + 2 + 3) / 3 =
            // 2.
            foreach (var pp in new[] { 1.0, 2.0, 3.0 })
                model.ProcessCapture(new[] { Sine(pp) }, SampleInterval);

            var tile = new MeasurementLozengeViewModel(model, m);
            Assert.Equal(3, m.Statistics.Count);
            Assert.InRange(m.Statistics.Minimum, 0.99, 1.01);
            Assert.InRange(m.Statistics.Maximum, 2.99, 3.01);
            Assert.InRange(m.Statistics.Average, 1.99, 2.01);
            Assert.Equal(3, tile.CountValue);
        }

        [Fact]
        public void Between_rulers_scope_limits_the_measurement()
        {
            // 0 V for the first half, a 2 Vpp sine in the second half.
            var samples = Sine().Select((v, i) => i < 5000 ? 0 : v).ToArray();
            var whole = new ActiveMeasurement(MeasurementEngine.Find("PeakToPeak"), 0);
            var between = new ActiveMeasurement(MeasurementEngine.Find("PeakToPeak"), 0) { Scope = MeasurementScope.BetweenRulers };
            // The last two arguments place the rulers at 0 and 4000, inside the zero first half:
            // the whole record reads 2 Vpp while the span between rulers reads 0.
            whole.Update(samples, null, SampleInterval, 0, 4000);
            between.Update(samples, null, SampleInterval, 0, 4000);
            Assert.InRange(whole.Statistics.Value, 1.99, 2.01);
            Assert.Equal(0, between.Statistics.Value, 6);
        }

        [Theory]
        [InlineData(WindowFunction.Rectangular)]
        [InlineData(WindowFunction.Hann)]
        [InlineData(WindowFunction.Hamming)]
        [InlineData(WindowFunction.Blackman)]
        [InlineData(WindowFunction.BlackmanHarris)]
        [InlineData(WindowFunction.FlatTop)]
        public void The_spectrum_display_of_a_1kHz_sine_peaks_in_the_1kHz_bin(WindowFunction window)
        {
            // What spectrum mode draws, with the window chosen in the spectrum options.
            var settings = new SpectrumSettingsModel { Window = window, NumberOfBins = 4096 };
            // 8192 samples at 1 µs; for every window the peak bin times BinWidth must land within
            // one bin of 1000 Hz.
            var display = settings.Display(0, Sine(count: 8192).Select(v => (float)v).ToArray(), SampleInterval);
            int peak = Array.IndexOf(display, display.Max());
            Assert.InRange(peak * settings.BinWidth, 1000 - settings.BinWidth, 1000 + settings.BinWidth);
            Assert.InRange(display.Max(), -4, -2); // 0.707 V RMS is -3 dBV
        }

        [Fact]
        public void A_sine_with_a_1_percent_third_harmonic_has_a_thd_of_1_percent_with_the_default_search_range()
        {
            // A 0.02 Vpp third harmonic at 3 kHz on the 2 Vpp fundamental is 0.02 / 2 = 1 %.
            var samples = Sine().Zip(Sine(0.02, 3000), (a, b) => a + b).ToArray();

            // Update returns the computed value, here the THD in percent.
            Assert.InRange(new ActiveMeasurement(MeasurementEngine.Find("Thd"), 0).Update(samples, null, SampleInterval), 0.9, 1.1);
        }

        [Fact]
        public void Time_rulers_1ms_apart_show_delta_1ms_and_1kHz()
        {
            var rulers = new RulersModel();
            rulers.TimeRulers.Mode = "Both";
            // 0.002 s and 0.003 s are 1 ms apart, so the table shows a difference of 1 ms and a
            // frequency of 1 / 1 ms = 1000 Hz.
            rulers.TimeRulers.First = 0.002;
            rulers.TimeRulers.Second = 0.003;
            var table = new RulersMeasurementViewModel(rulers);
            var row = table.RulerList.Single();
            Assert.InRange(row.Diff.Value, 0.999e-3, 1.001e-3);
            Assert.InRange(table.FrequencyRulerViewModel.Frequency.Value, 999, 1001);
        }

        [Fact]
        public void Lock_keeps_delta_when_a_ruler_moves()
        {
            var pair = new RulerPair(-1, "Time", "s") { Mode = "Both" };
            pair.First = 1;
            pair.Second = 3;
            // With the lock on, moving First from 1 to 5 must keep the gap of 3 − 1 = 2.
            pair.IsLocked = true;
            pair.First = 5;
            Assert.Equal(2, pair.Delta, 9);
        }

        [Fact]
        public void DeepMeasure_splits_a_1kHz_sine_into_1kHz_cycles_and_between_rulers_into_fewer()
        {
            var model = new DeepMeasureModel();
            // A 1 kHz sine starting at 0 V crosses upward once per millisecond, and each pair of
            // crossings bounds one cycle of about 1000 Hz.
            var all = model.Process(Sine(), SampleInterval).ToList();
            Assert.Equal(8, all.Count); // rising crossings at 1..9 ms (the start at 0 V is no crossing): eight cycles
            Assert.All(all, c => Assert.InRange(c.Frequency, 990, 1010));
            Assert.Equal(3, model.Process(Sine(), SampleInterval, 0, 5000).Count); // crossings at 1..4 ms
        }

        [Fact]
        public void A_logging_limit_of_2_captures_writes_two_rows()
        {
            var path = Path.Combine(Path.GetTempPath(), "measmath-log-" + Guid.NewGuid() + ".csv");
            try
            {
                var model = new MeasurementsModel { LoggingEnabled = true };
                model.Logger.FilePath = path;
                // The limit is set before ToggleCommand turns it on, so only the first two of the
                // four captures below are logged.
                var limit = new MeasurementLoggingCaptureLimitViewModel(model) { Limit = new EngineeringNumber(2.0, "") };
                limit.ToggleCommand.Execute(null); // the Captures button turns the limit on
                model.Add("Frequency", 0);
                for (int i = 0; i < 4; i++) model.ProcessCapture(new[] { Sine() }, SampleInterval);
                Assert.Equal(3, File.ReadAllLines(path).Length); // header and two rows
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
