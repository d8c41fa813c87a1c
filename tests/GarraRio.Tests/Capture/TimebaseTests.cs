/*
 * Tests the 1-2-5 timebase sequence, stepping from values off that sequence, and the device's cap
 * on sample rate. The cap is checked with a timebase model over the demo driver's first device.
 */
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Stubs.DemoDevice;
using Xunit;

namespace GarraRio.Tests.Capture
{
    public class TimebaseTests
    {
        private static TimebaseModel OpenTimebase()
        {
            var devices = new DeviceController(new DemoDeviceDriver());
            Assert.True(devices.OpenFirst());
            return new TimebaseModel(devices);
        }

        [Fact]
        public void ChoicesAreOneTwoFive()
        {
            var choices = TimebaseCalculator.OneTwoFive(1e-9, 1);
            // The sequence starts at the lower bound and repeats 1, 2 and 5 in each decade, so 3
            // ms is never a choice.
            Assert.Equal(new[] { 1e-9, 2e-9, 5e-9, 10e-9 }, choices.Take(4).ToArray());
            Assert.Contains(1e-3, choices);
            Assert.Contains(2e-3, choices);
            Assert.Contains(5e-3, choices);
            Assert.DoesNotContain(3e-3, choices);
        }

        [Fact]
        public void StepFromOffTheGridGoesToTheNextGridValueThatWay()
        {
            // 60 000 is off the sequence, so stepping down gives the next value below, 50 000, and
            // stepping up gives the next value above, 100 000. From 1000, which is on it, stepping
            // down gives 500.
            Assert.Equal(50000, TimebaseCalculator.Step125(60000, -1), 6);
            Assert.Equal(100000, TimebaseCalculator.Step125(60000, 1), 6);
            Assert.Equal(500, TimebaseCalculator.Step125(1000, -1), 6);
        }

        [Fact]
        public void SampleRateIsBoundedByTheDevice()
        {
            var timebase = OpenTimebase();
            timebase.TimePerDivision = 1e-9;
            // At 1 ns per division the rate must not exceed MaxSampleRate beyond a rounding
            // tolerance.
            Assert.True(timebase.SampleRate <= timebase.MaxSampleRate * (1 + 1e-9));
            timebase.SampleMode = CaptureSampleMode.Sample;
            // In Sample mode a 1 THz target is clamped to the maximum when it is assigned.
            timebase.TargetSampleRate = 1e12;
            Assert.Equal(timebase.MaxSampleRate, timebase.TargetSampleRate);
        }
    }
}
