/*
 * Covers two settings tools. Channel zero calibration is driven straight through its view model.
 * The signal monitor is fed one buffer at a constant 0.02 V, so the zero command has a measured
 * level to take. The About box is opened by name inside a running main window, and GTK events are
 * pumped so the view is built before its labels and link are read.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Settings;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.Settings
{
    [Collection("Gtk")]
    public class CalibrationAndAboutTests
    {
        [Fact]
        public void ZeroTakesTheMeasuredLevelAndResetClearsIt()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            // A fresh folder under the temp path keeps this probe file apart from other runs.
            var channels = new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-cal-" + Guid.NewGuid().ToString("N"), "probes.txt")));
            var monitor = new ChannelSignalMonitor(channels, session.Engine);
            // One enabled channel of 100 samples, all 0.02, at a 1 µs sample interval. The zero
            // offset read back below must match this level to four decimal places.
            monitor.Observe(new CaptureBuffer(new[] { Enumerable.Repeat(0.02f, 100).ToArray() },
                new[] { new ChannelCaptureSettings { Enabled = true, RangeVolts = 1, ProbeScale = 1, Unit = "V" } }, 1e-6, 0, 0, DateTime.UtcNow));
            var calibration = new ShadowCalibrationViewModel(channels);

            calibration.Zero.Execute(null);
            Assert.Equal(0.02, channels.Channels[0].ZeroOffsetVolts, 4);

            calibration.Reset.Execute(null);
            // Reset must clear the active flag, not only the stored value.
            Assert.False(channels.Channels[0].IsZeroOffsetActive);
        }

        [Fact]
        public void AboutShowsTheDevicesFirmware_AndItsLicenceLinkIsOurs()
        {
            Run(window =>
            {
                Assert.True(MoreToolsModel.Instance.TryOpen("About"));
                Pump();
                var about = Find(window, "AboutBoxView");
                Assert.Contains("Firmware version: Demo", Descendants(about).OfType<Gtk.Label>().Single(l => l.Name == "Comments").Text);

                var link = Descendants(about).OfType<Gtk.LinkButton>().Single();
                // The click is followed by a pump, so any handler it queues runs before Visited is
                // read.
                link.Click();
                Pump();
                Assert.False(link.Visited); // GTK's own handler, which follows the label's URI, did not take the click
            });
        }
    }
}
