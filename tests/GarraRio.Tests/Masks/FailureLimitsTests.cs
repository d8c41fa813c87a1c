/*
 * Checks failure limits on measurements of channel 0. Limits are switched on or off and given
 * values through FailureLimitsViewModel, either by setting CurrentValue or by typing keys into a
 * CalculatorInputReactor or CalculatorEntry. ActiveMeasurement.Update then checks the measured
 * value against the limits in effect and counts fails in its statistics, while a watching
 * FailureLimitsModel raises LimitBreached. The tests also show how typed units scale values, what
 * value a frequency limit starts at, and when closing the calculator leaves the statistics alone.
 */
using GarraRio.GTK.Controls;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;
using Velbebex.Common.Types.Engineering;
using Xunit;

namespace GarraRio.Tests.Masks
{
    [Collection("Gtk")]
    public class FailureLimitsTests
    {
        [Fact]
        public void An_upper_limit_below_a_measured_value_counts_a_fail_and_raises_the_limit_event()
        {
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Maximum"), 0);
            var limits = new FailureLimitsModel();
            // The model must watch the measurement before updates, or no breach event would reach
            // the counter.
            limits.Watch(measurement);
            int breaches = 0;
            limits.LimitBreached += (s, m) => breaches++;
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                vm.UpperLimitsViewModel.OnCmd.Execute(null);
                vm.UpperLimitsViewModel.CurrentValue = new EngineeringNumber(1.0, "V");

                // The first block's maximum of 0.8 is under the 1.0 V limit; the second block's
                // 2.0 is over it, giving exactly one fail and one event.
                measurement.Update(new[] { 0.0, 0.5, 0.8 }, null, 1e-6);
                measurement.Update(new[] { 0.0, 2.0, 0.8 }, null, 1e-6);

                Assert.True(vm.UpperLimitsViewModel.IsOn);
                Assert.Equal(1.0, measurement.UpperLimit);
                Assert.Equal(1, measurement.Statistics.FailCount);
                Assert.Equal(1, breaches);
            }
        }

        [Fact]
        public void A_limit_that_is_off_is_not_checked()
        {
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Maximum"), 0);
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                // A value is given but the limit is never switched on, so it stays off.
                vm.LowerLimitsViewModel.CurrentValue = new EngineeringNumber(5.0, "V");

                // The maximum of 1.0 is under 5.0, yet no fail is counted because an off limit is
                // not checked.
                measurement.Update(new[] { 0.0, 1.0 }, null, 1e-6);

                Assert.True(vm.LowerLimitsViewModel.IsOff);
                Assert.Null(measurement.LowerLimit);
                Assert.Equal(0, measurement.Statistics.FailCount);
            }
        }

        [Fact]
        public void A_period_limit_is_typed_in_micro_seconds()
        {
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Period"), 0);
            measurement.Statistics.Add(1e-3);
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                vm.UpperLimitsViewModel.OnCmd.Execute(null);
                using var reactor = new CalculatorInputReactor<FailureLimitsViewModelBase>(vm.UpperLimitsViewModel, m => m.CurrentValue, m => m.Range, () => 3, CalculatorCommitModel.OnClose);
                // The keys 9, 0, 0 and u type 900 µs, which is 900e-6 s, compared to 9 decimal
                // places.
                foreach (var key in new[] { "9", "0", "0", "u" }) reactor.Input.OnNext(key);

                Assert.Equal(900e-6, measurement.UpperLimit.Value, 9);
            }
        }

        [Fact]
        public void A_limit_above_the_measured_value_is_typed_though_typing_resets_the_statistics()
        {
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Frequency"), 0);
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                // Switched on at 0 Hz, and 1000 Hz is measured afterwards.
                vm.UpperLimitsViewModel.OnCmd.Execute(null); // on before a value was measured: 0 Hz
                measurement.Statistics.Add(1000);
                using var reactor = new CalculatorInputReactor<FailureLimitsViewModelBase>(vm.UpperLimitsViewModel, m => m.CurrentValue, m => m.Range, () => 3, CalculatorCommitModel.OnClose);
                // Typing 1.5k gives 1500 Hz, above the 1000 Hz measured, and it is kept as the
                // limit.
                foreach (var key in new[] { "1", ".", "5", "k" }) reactor.Input.OnNext(key);

                Assert.Equal(1500, measurement.UpperLimit.Value, 9);
            }
        }

        [Fact]
        public void A_frequency_limit_switched_on_before_any_value_takes_5_kHz()
        {
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Frequency"), 0);
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                vm.UpperLimitsViewModel.OnCmd.Execute(null);
                using var reactor = new CalculatorInputReactor<FailureLimitsViewModelBase>(vm.UpperLimitsViewModel, m => m.CurrentValue, m => m.Range, () => 3, CalculatorCommitModel.OnClose);
                // Typing 5k gives 5000 Hz on a limit switched on before any value was measured.
                foreach (var key in new[] { "5", "k" }) reactor.Input.OnNext(key);

                Assert.Equal(5000, measurement.UpperLimit.Value, 9);
            }
        }

        [Fact]
        public void Closing_the_calculator_on_an_unchanged_limit_keeps_the_statistics()
        {
            // Real GTK widgets are built here, so GTK must be initialised first.
            GtkFixture.Init();
            var measurement = new ActiveMeasurement(MeasurementEngine.Find("Maximum"), 0);
            measurement.Update(new[] { 0.0, 0.99993 }, null, 1e-6);
            using (var vm = new FailureLimitsViewModel(measurement))
            {
                vm.UpperLimitsViewModel.OnCmd.Execute(null); // at the measured 999.93 mV, shown as 999.9 mV
                // 2.0 is above the 999.93 mV limit, so one fail is counted before the calculator
                // opens.
                measurement.Update(new[] { 0.0, 2.0 }, null, 1e-6);
                var entry = new CalculatorEntry<FailureLimitsViewModelBase>(vm.UpperLimitsViewModel, m => m.CurrentValue, m => m.Range);
                var window = new Gtk.Window("limit");
                window.Add(entry);
                window.ShowAll();
                try
                {
                    // Opening and closing the popup without typing leaves the limit unchanged.
                    entry.ShowPopup();
                    entry.OnClosed(null, System.EventArgs.Empty);

                    // The fail counted before opening is still there, so closing on an unchanged
                    // limit did not reset the statistics.
                    Assert.Equal(1, measurement.Statistics.FailCount);
                }
                finally
                {
                    // The window is destroyed and the entry disposed even when the assertion
                    // fails.
                    window.Destroy();
                    entry.Dispose();
                }
            }
        }
    }
}
