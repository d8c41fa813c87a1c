/*
 * Checks that copying a capture as text puts a tab-separated table on the GTK clipboard: a header
 * row with time and channel columns, then one row per sample. Each row's time is its index
 * multiplied by the sample interval.
 */
using System;
using GarraRio.Tests.Framework;
using Velbebex.Common.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.MVVM.IoC;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.SaveFileProcess;
using Xunit;

namespace GarraRio.Tests.Files
{
    [Collection("Gtk")]
    public class CopyAsTextTests
    {
        [Fact]
        public void CopyAsTextPutsTheSamplesOnTheClipboard()
        {
            GtkFixture.Init();
            // The clipboard service type is found by name in the views assembly and registered for
            // IClipboard before the copy runs.
            VelbebexIoC.Default.Register(typeof(IClipboard), typeof(FilesModel).Assembly.GetType("GarraRioViews.ClipboardService", true));
            var session = new CaptureSession(new DemoDeviceDriver());
            session.Buffers.Add(new CaptureBuffer(new[] { new[] { 0.5f, 1.25f } }, new[] { new ChannelCaptureSettings { Enabled = true, Unit = "V" } },
                1e-3, 0, 0, DateTime.UtcNow));
            FilesModel.Instance.Session = session;
            try
            {
                Assert.True(FileActions.CopyAsText());

                var text = Gtk.Clipboard.Get(Gdk.Selection.Clipboard).WaitForText();
                // With a 1e-3 interval the second sample is at 0.001 s. Line endings are
                // normalized and trailing whitespace trimmed, so the comparison holds on any
                // platform.
                Assert.Equal("Time (s)\tChannel A (V)\n0\t0.5\n0.001\t1.25", text.Replace("\r\n", "\n").TrimEnd());
            }
            finally
            {
                // The session is cleared in finally so the shared FilesModel singleton does not
                // carry this capture into other tests.
                FilesModel.Instance.Session = null;
            }
        }
    }
}
