/*
 * Starts the program, fills the store with forty captures and shows the navigator's Gtk view in
 * its own window. It then cuts the store to ten buffers. The test checks that no unhandled GLib
 * exception arrives and that the latest buffer's thumbnail is selected. The exception handler,
 * window, view model and program are all released in the finally block.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.WaveformNavigator;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Capture
{
    /// <summary>The waveform navigator's strip, shown as the navigator panel shows it.</summary>
    [Collection("Gtk")]
    public class NavigatorViewTests
    {
        [Fact]
        public void NavigatorOpensAndFollowsAShrunkStoreWithoutErrors()
        {
            StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var errors = new List<Exception>();
            GLib.UnhandledExceptionHandler onError = args => errors.Add((Exception)args.ExceptionObject);
            GLib.ExceptionManager.UnhandledException += onError;
            var viewer = new ThumbnailViewerViewModel(session);
            var window = new Gtk.Window("t") { DefaultWidth = 700, DefaultHeight = 300 };
            try
            {
                // The running engine is stopped first so that only the forty explicit captures
                // fill the store.
                session.Engine.Stop();
                for (int i = 0; i < 40; i++) session.Engine.CaptureOnce();
                Pump();
                window.Add((Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(ThumbnailViewerViewModel), viewer));
                window.ShowAll();
                Pump();
                // Shrinking the store from forty to ten while the view is on screen is the case
                // under test.
                session.Buffers.MaxBuffers = 10;
                Pump();
                Assert.Empty(errors);
                Assert.Contains(viewer.Buffers, t => t.Selected && t.Buffer == session.Buffers.Latest);
            }
            finally
            {
                // Unhooked before shutdown so that errors from later tests are not collected here.
                GLib.ExceptionManager.UnhandledException -= onError;
                window.Dispose();
                viewer.Dispose();
                Bootstrap.ShutDown();
            }
        }
    }
}
