/*
 * Exercises ChannelSettingsModel's per-channel rules on a fresh model: a probe change rebuilds the
 * range list, the offset is clamped per range, channel modes exclude each other, zero-offset
 * measurement can fail, and auto setup picks a range. Every model gets a probe library file in its
 * own unique temp directory, so no test sees custom probes written by another. The MeasureDcLevel
 * and MeasurePeakLevel delegates are replaced by constant lambdas, so the model's decisions are
 * tested without a device.
 */
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Xunit;

namespace GarraRio.Tests.Channels
{
    public class ChannelSettingsTests
    {
        private static ChannelSettingsModel NewModel() =>
            new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt")));

        [Fact]
        public void Changing_the_probe_replaces_the_range_list_and_keeps_the_device_range()
        {
            var model = NewModel();
            var channel = model.Channels[0];
            channel.RangeIndex = 4;
            var before = channel.Ranges;
            var fullScale = channel.CurrentRange.FullScaleVolts;

            // Switching to the x10 probe yields a new Ranges list. The selected range keeps its
            // FullScaleVolts, so the selection follows the device range rather than the list
            // index.
            channel.Probe = model.ProbeLibrary.Find("x10");

            Assert.NotSame(before, channel.Ranges);
            Assert.Equal(fullScale, channel.CurrentRange.FullScaleVolts);
            Assert.Equal("V", channel.Unit);
        }

        [Fact]
        public void The_analog_offset_is_clamped_to_the_limits_of_the_range()
        {
            var model = NewModel();
            var channel = model.Channels[0];
            channel.RangeIndex = Enumerable.Range(0, channel.Ranges.Count).First(i => channel.Ranges[i].FullScaleVolts == 0.1);

            // On the 0.1 V range the offset limit is 0.25 V, so 1 V is cut to 0.25. On the 5 V
            // range the limit is 20 V, so -30 becomes -20.
            channel.AnalogOffsetVolts = 1;
            Assert.Equal(0.25, channel.AnalogOffsetVolts, 9);

            channel.RangeIndex = Enumerable.Range(0, channel.Ranges.Count).First(i => channel.Ranges[i].FullScaleVolts == 5);
            channel.AnalogOffsetVolts = -30;
            Assert.Equal(-20, channel.AnalogOffsetVolts, 9);
        }

        [Fact]
        public void A_smaller_range_clamps_the_offset_again_and_steps_follow_the_range()
        {
            var model = NewModel();
            var channel = model.Channels[0];
            channel.RangeIndex = Enumerable.Range(0, channel.Ranges.Count).First(i => channel.Ranges[i].FullScaleVolts == 1);
            channel.AnalogOffsetVolts = 2;
            Assert.Equal(2, channel.AnalogOffsetVolts, 9);

            // Dropping to range index 0 clamps the 2 V offset again, to that range's 0.25 V limit,
            // without a new assignment to the offset.
            channel.RangeIndex = 0;
            Assert.Equal(0.25, channel.AnalogOffsetVolts, 9);

            channel.AnalogOffsetVolts = 0;
            // One offset step is a fiftieth of the current full scale, counted here from zero.
            channel.StepAnalogOffset(+1);
            Assert.Equal(channel.CurrentRange.FullScaleVolts / 50, channel.AnalogOffsetVolts, 9);
        }

        [Fact]
        public void Off_manual_and_auto_are_exclusive_and_a_range_step_leaves_auto()
        {
            var model = NewModel();
            var channel = model.Channels[0];
            channel.Mode = ChannelMode.Auto;
            Assert.True(channel.IsEnabled);

            var index = channel.RangeIndex;
            // A manual range step switches the channel out of Auto into Manual and moves the range
            // index up by one.
            channel.StepRange(+1);

            Assert.Equal(ChannelMode.Manual, channel.Mode);
            Assert.Equal(index + 1, channel.RangeIndex);

            channel.Mode = ChannelMode.Off;
            Assert.False(channel.IsEnabled);
        }

        [Fact]
        public void A_level_beyond_the_zero_limit_is_reported_as_over_range_and_not_stored()
        {
            var model = NewModel();
            // Every channel reads 0.2 V, beyond what zeroing accepts. The result flags over-range
            // rather than success, and channel index 1 keeps no active zero offset.
            model.MeasureDcLevel = i => 0.2;

            var result = model.MeasureZeroOffset(1);

            Assert.True(result.IsOverrange);
            Assert.False(result.Succeeded);
            Assert.False(model.Channels[1].IsZeroOffsetActive);
        }

        [Fact]
        public void Auto_setup_picks_the_smallest_range_that_holds_the_peak()
        {
            var model = NewModel();
            // With every peak at 0.7 V, the smallest range on channel 0 that holds it is the 1 V
            // range.
            model.MeasurePeakLevel = i => 0.7;

            model.AutoSetup();

            Assert.Equal(1, model.Channels[0].CurrentRange.FullScaleVolts);
        }
    }
}
