/*
 * Checks the demo device's digital port data. A digital pattern trigger must place a rising edge
 * of pin 0 at the buffer's trigger index, and the digital overlay must draw only enabled pins.
 * Both tests use a fresh session on the demo driver and one synchronous capture.
 */
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.Stubs.DemoDevice;
using Xunit;

namespace GarraRio.Tests.Capture
{
    /// <summary>The demo device's digital samples: carried to the buffer, triggered on and drawn.</summary>
    public class DigitalCaptureTests
    {
        private static CaptureSession OpenSession()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            return session;
        }

        [Fact]
        public void DigitalPatternTriggerPutsTheRisingEdgeOfD0AtTheTriggerPoint()
        {
            var session = OpenSession();
            var settings = new TriggerSettings { Mode = TriggerMode.Repeat, Type = TriggerType.Digital, DigitalEdgePin = 0 };
            // Character 2 of the 16 is 1, matching bit 2 (value 4) of the sample word checked
            // below. The other characters are X.
            settings.DigitalPattern = "XX1" + new string('X', 13);
            session.Engine.TriggerLocator = new TriggerLocator(settings);

            var buffer = session.Engine.CaptureOnce();

            var words = buffer.Digital;
            int t = buffer.TriggerIndex;
            // Bit 0 goes from 0 just before the trigger index to 1 at it, the rising edge of D0.
            // Reading index t - 1 needs the trigger index to be above 0.
            Assert.Equal(0, words[t - 1] & 1);
            Assert.Equal(1, words[t] & 1);
            Assert.NotEqual(0, words[t] & 4);
        }

        [Fact]
        public void GraphDrawsOnlyTheShownDigitalPins()
        {
            var session = OpenSession();
            var channels = new ChannelSettingsModel();
            // One channel model is built from the device info and shared by the engine and the
            // overlay, so enabling a pin changes what both see.
            channels.ApplyDeviceInfo(session.Devices.Info);
            session.Engine.Channels = channels;
            session.Renderer.Overlays.Add(new DigitalGraphOverlay(channels).Draw);
            // Only D0 stays enabled, so its colour can be counted on its own.
            foreach (var pin in channels.DigitalPins.Skip(1)) pin.Enabled = false;
            var d0 = channels.DigitalPins.First();
            session.Engine.CaptureOnce();

            // More than 100 pixels of D0's colour must appear while D0 is shown, and none once it
            // is hidden.
            Assert.True(CountColour(session.RenderSelected(400, 300), d0.Colour) > 100);
            d0.Enabled = false;
            Assert.Equal(0, CountColour(session.RenderSelected(400, 300), d0.Colour));
        }

        /// <summary>
        /// Counts exact RGB matches over every pixel of the image.
        /// </summary>
        private static int CountColour(RgbaImage image, uint colour)
        {
            int count = 0;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (image.RgbAt(x, y) == colour) count++;
                }
            }

            return count;
        }
    }
}
