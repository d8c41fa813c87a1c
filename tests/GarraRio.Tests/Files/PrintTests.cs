/*
 * Checks that printing a captured sine wave gives a single page as wide as the draw area, and that
 * the page's middle row is not entirely white, which means the graph was drawn there.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Dialogs.Printing;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class PrintTests
    {
        [Fact]
        public void ThePrintedPageHoldsTheGraphBetweenHeaderAndFooter()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            session.Buffers.Add(new CaptureBuffer(new[] { Enumerable.Range(0, 200).Select(i => (float)Math.Sin(i / 10.0)).ToArray() },
                new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 2, ProbeScale = 1, Unit = "V" } }, 1e-6, 0, 0, DateTime.UtcNow));
            var print = new PrintCallerViewModel(session);

            print.DrawArea = new Rectangle(0, 0, 400, 500);

            var page = Assert.Single(print.PrintOut).Graph;
            Assert.Equal(400, page.Width);
            var pixels = page.GetPixelData();
            // Pixels are four bytes each, stored row by row, so row 250 (the middle of 500) starts
            // at byte 250 × 400 × 4 = 400000.
            int middleRow = 250 * 400 * 4;
            // A pixel counts as drawn when its first or second byte is not 255; an all-white row
            // fails the assertion.
            Assert.Contains(Enumerable.Range(0, 400), x => pixels[middleRow + x * 4] != 255 || pixels[middleRow + x * 4 + 1] != 255);
        }
    }
}
