/*
 * Drives the capture engine against the demo device, which is set to a 1 kHz sine of amplitude 1,
 * and checks where the trigger locator places the trigger in each captured buffer. OpenSession
 * opens the first device, sets up the signal and timebase, and installs a TriggerLocator built
 * from the settings on the engine. The tests then call CaptureOnce, or Start and Stop, and inspect
 * the buffer's samples, its TriggerIndex, and the BufferCaptured and SingleCaptureCompleted
 * events. The locator keeps the same settings object, so the auto-mode test can change Mode after
 * setup and the next capture uses it.
 */
using System;
using System.Threading;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.Stubs.DemoDevice;
using Xunit;

namespace GarraRio.Tests.Triggers
{
    /// <summary>The trigger settings in the capture engine, on the demo device's signal.</summary>
    public class TriggerCaptureTests
    {
        /// <summary>
        /// The locator is returned through out so that tests can subscribe to its events or call
        /// Rearm on it.
        /// </summary>
        private static CaptureSession OpenSession(TriggerSettings settings, out TriggerLocator locator)
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            session.DemoSignals[0].WaveType = DemoWaveType.Sine;
            session.DemoSignals[0].Frequency = 1000;
            session.DemoSignals[0].Amplitude = 1;
            session.Timebase.TimePerDivision = 1e-3;
            session.Timebase.TargetSamples = 10000;
            locator = new TriggerLocator(settings);
            session.Engine.TriggerLocator = locator;
            return session;
        }

        [Fact]
        public void A_rising_edge_at_zero_volts_on_a_sine_sits_at_the_pre_trigger_point_of_every_buffer()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Source = "A", Threshold1 = 0, PreTrigger = 30 };
            var session = OpenSession(settings, out _);

            for (int n = 0; n < 3; n++)
            {
                CaptureBuffer buffer = session.Engine.CaptureOnce();
                float[] a = buffer.Samples[0];
                // PreTrigger 30 puts the trigger 30 percent into the buffer; a 10000-sample
                // buffer, for example, gives index 3000.
                int pre = (int)Math.Round(a.Length * 0.3);
                Assert.Equal(pre, buffer.TriggerIndex);
                // Checking the sign five samples on each side confirms an upward crossing, which a
                // falling crossing at the same index would fail.
                Assert.True(a[pre] >= 0 && a[pre - 5] < 0 && a[pre + 5] > 0);
            }
        }

        [Fact]
        public void Single_mode_keeps_one_buffer_then_stops_until_rearmed()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Single, Threshold1 = 0 };
            var session = OpenSession(settings, out TriggerLocator locator);
            bool completed = false;
            locator.SingleCaptureCompleted += (s, e) => completed = true;

            Assert.NotNull(session.Engine.CaptureOnce());
            Assert.True(completed);
            // In single mode, once one buffer has been kept, CaptureOnce returns null until Rearm
            // is called.
            Assert.Null(session.Engine.CaptureOnce());
            locator.Rearm();
            Assert.NotNull(session.Engine.CaptureOnce());
        }

        [Fact]
        public void Starting_arms_single_mode_before_the_capture_thread_runs()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Single, Threshold1 = 0, Segments = 3 };
            var session = OpenSession(settings, out TriggerLocator locator);
            // This capture uses up the single shot, so the locator is already disarmed when Start
            // is called and only a rearm by Start lets the event fire.
            session.Engine.CaptureOnce();
            int stored = 0;
            var completed = new ManualResetEventSlim();
            session.Engine.BufferCaptured += (s, b) => stored++;
            locator.SingleCaptureCompleted += (s, e) => completed.Set();

            session.Engine.Start();
            // The wait gives up after 5 seconds and returns false if the single capture never
            // completed.
            bool armed = completed.Wait(5000);
            session.Engine.Stop();

            Assert.True(armed);
            Assert.Equal(3, stored);
        }

        [Fact]
        public void Rapid_capture_stores_one_buffer_per_segment()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Threshold1 = 0, Segments = 3 };
            var session = OpenSession(settings, out _);
            int stored = 0;
            session.Engine.BufferCaptured += (s, b) => stored++;

            // With Segments = 3, a single CaptureOnce raises BufferCaptured three times.
            session.Engine.CaptureOnce();

            Assert.Equal(3, stored);
        }

        [Fact]
        public void The_delay_moves_the_buffer_after_the_trigger()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Threshold1 = 0, PreTrigger = 0, DelayEnabled = true, Delay = 2.5e-4 };
            var session = OpenSession(settings, out _);

            CaptureBuffer buffer = session.Engine.CaptureOnce();

            // A quarter period after a rising zero crossing the sine is at its peak.
            Assert.Equal(-250, buffer.TriggerIndex);
            // The 1 to 1.1 peak is checked with a margin of 0.1, because the first sample need not
            // fall exactly on the crest; the -250 index means the trigger lies 250 samples, or
            // 2.5e-4 s, before the first sample.
            Assert.InRange(buffer.Samples[0][0], 0.9, 1.1);
        }

        [Fact]
        public void Repeat_mode_drops_a_block_without_a_trigger_and_auto_mode_keeps_it()
        {
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Threshold1 = 2 };
            var session = OpenSession(settings, out _);

            // Threshold 2 lies above the sine's amplitude of 1, so nothing crosses it: repeat mode
            // returns no buffer and auto mode returns one anyway.
            Assert.Null(session.Engine.CaptureOnce());
            settings.Mode = TriggerMode.Auto;
            Assert.NotNull(session.Engine.CaptureOnce());
        }
    }
}
