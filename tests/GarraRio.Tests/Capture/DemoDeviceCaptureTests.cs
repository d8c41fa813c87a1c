/*
 * Captures from the demo device and checks the numbers that reach the buffer. These are a sine's
 * measured frequency, a DC level, the scaling of raw samples by channel settings, and the pixels
 * of the rendered graph. Each test opens its own session, sets the demo signal and timebase, and
 * takes one synchronous capture.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Stubs.DemoDevice;
using Xunit;

namespace GarraRio.Tests.Capture
{
    public class DemoDeviceCaptureTests
    {
        private static CaptureSession OpenSession()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            return session;
        }

        [Fact]
        public void OneKilohertzSineGivesAboutOneKilohertzBetweenZeroCrossings()
        {
            var session = OpenSession();
            var signal = session.DemoSignals[0];
            signal.WaveType = DemoWaveType.Sine;
            signal.Frequency = 1000;
            signal.Amplitude = 1;
            session.Timebase.TimePerDivision = 1e-3;
            session.Timebase.TargetSamples = 10000;

            var buffer = session.Engine.CaptureOnce();

            var data = buffer.Samples[0];
            // Rising zero crossings, with hysteresis so that noise near zero counts once.
            int rising = 0, first = -1, last = -1;
            bool armed = false;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < -0.1) armed = true;
                if (armed && data[i] >= 0)
                {
                    armed = false;
                    rising++;
                    if (first < 0) first = i;
                    last = i;
                }
            }

            // Between the first and last rising crossings lie rising - 1 whole periods. For
            // example, 10 crossings 9000 samples apart at 1 µs give a 1 ms period, which is 1000
            // Hz.
            double period = (last - first) * buffer.SampleInterval / (rising - 1);
            // The ±2% window allows for crossings landing only on whole samples.
            Assert.InRange(1 / period, 980, 1020);
        }

        [Fact]
        public void ChangingTheDemoSignalChangesTheCapture()
        {
            var session = OpenSession();
            session.DemoSignals[0].WaveType = DemoWaveType.DcVoltage;
            session.DemoSignals[0].Amplitude = 2;
            var buffer = session.Engine.CaptureOnce();
            // A DC wave of amplitude 2 must average 2 V over the buffer, within 0.1 V.
            Assert.InRange(buffer.Samples[0].Average(), 1.9, 2.1);
        }

        [Fact]
        public void ChannelSettingsScaleAndClip()
        {
            var block = new CaptureBlock(new[] { new float[] { 1, -1, 10 } }, 1e-6, 0, DateTime.Now);
            var settings = new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 2, ProbeScale = 10, Invert = true } };
            var buffer = CaptureEngine.Scale(block, settings, 0);
            // Raw 1 and -1 are multiplied by the probe scale of 10 and inverted, giving -10 and
            // 10. Raw 10 lies outside the range and is limited to 2 × 10 = 20 in magnitude, giving
            // -20.
            Assert.Equal(new float[] { -10, 10, -20 }, buffer.Samples[0]);
        }

        [Fact]
        public void RenderedGraphHasTracePixelsWhereTheSignalIs()
        {
            var session = OpenSession();
            session.DemoSignals[0].WaveType = DemoWaveType.DcVoltage;
            session.DemoSignals[0].Amplitude = 2.5;
            session.Engine.CaptureOnce();

            var image = session.RenderSelected(200, 100);

            // +2.5 V on a ±5 V range is a quarter of the way down the graph.
            uint traceColour = session.Engine.Channels.GetChannelSettings(0).Colour;
            // Round(0.25 × 99) gives row 25 of the 100-row image. Rows 23 to 27 are searched to
            // allow for line thickness.
            int y = (int)Math.Round(0.25 * 99);
            bool found = Enumerable.Range(y - 2, 5).Any(row => Near(image.RgbAt(100, row), traceColour));
            Assert.True(found);
            // Row 90, near the bottom, must not carry the trace colour.
            Assert.False(Near(image.RgbAt(100, 90), traceColour));
        }

        [Fact]
        public void StoppedBufferKeepsItsTimeAxisWhenTheTimebaseSteps()
        {
            var session = OpenSession();
            session.Timebase.TimePerDivision = 1e-3;
            session.Engine.CaptureOnce();
            var before = session.RenderSelected(400, 200).Pixels;

            session.Timebase.Step(1);

            // A stopped buffer keeps the time axis it was captured with, so stepping the timebase
            // afterwards must leave the rendered pixels identical.
            Assert.Equal(before, session.RenderSelected(400, 200).Pixels);
        }

        /// <summary>
        /// Colours match when each of the three low bytes differs by at most 40. Any fourth byte is
        /// ignored.
        /// </summary>
        private static bool Near(uint a, uint b)
        {
            for (int shift = 0; shift <= 16; shift += 8)
            {
                if (Math.Abs((int)((a >> shift) & 0xFF) - (int)((b >> shift) & 0xFF)) > 40) return false;
            }

            return true;
        }
    }
}
