/*
 * Runs the program's start path without entering the GTK main loop, builds the main window over a
 * MainWindowViewModel and checks its size, its parts and that capture is running.
 * Bootstrap.ShutDown is then checked to stop the capture engine and release the device. A second
 * test checks that the usage statistics notice is shown once and that the answer is saved to the
 * preferences file. Pending events are drained by hand, and shared preferences are put back in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MainWindow;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;
using MainWindowView = GarraRio.GTK.MainWindow.MainWindow;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>The start as Program runs it, without the GTK main loop, and the shut-down that closing the window runs.</summary>
    [Collection("Gtk")]
    public class StartPathTests
    {
        [Fact]
        public void StartPathBuildsTheMainWindowWithAllItsParts()
        {
            MainWindowRun.StartProgram();

            var model = new MainWindowViewModel();
            var window = new MainWindowView(model);
            // Resolved before shut-down, so the same session can still be examined after ShutDown
            // has run.
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            try
            {
                window.Show();
                // Without a main loop, draining the pending events by hand lets the window realize
                // and lay itself out.
                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration();
                }

                // Building the window must register it with the view locator as the main view.
                Assert.Same(window, VelbebexIoC.Default.Resolve<IViewLocator>().MainView);
                // The requested size is the minimum of 1024 by 400, and the default size is 1280
                // by 768.
                Assert.Equal(1024, window.WidthRequest);
                Assert.Equal(400, window.HeightRequest);
                window.GetDefaultSize(out var width, out var height);
                Assert.Equal(1280, width);
                Assert.Equal(768, height);

                var parts = MainWindowRun.Descendants(window).Select(w => w.GetType().Name).ToList();
                Assert.Contains("ToolbarTrayView", parts);
                Assert.Contains("PropertiesSheetView", parts);
                Assert.Contains("UtilityViewportGridView", parts);
                Assert.Contains("LightBoxOverlayView", parts);
                // The view type is asked of the locator for the model's options panel type, so the
                // check follows whatever panel the model starts with.
                var optionsPanelView = VelbebexIoC.Default.Resolve<IViewLocator>().GetViewType(model.OptionsPanel.GetType());
                Assert.Contains(MainWindowRun.Descendants(window), w => w.GetType() == optionsPanelView);

                // No lightbox opens at start, so the overlay is hidden.
                var overlay = MainWindowRun.Descendants(window).OfType<GarraRio.GTK.MainWindow.LightBoxOverlayView>().Single();
                Assert.False(overlay.IsLightBoxOpen);
                Assert.False(overlay.Visible);

                // The demo device captures from the start.
                Assert.True(session.Engine.IsRunning);
            }
            finally
            {
                // The window and model are disposed before ShutDown, and ShutDown runs even when
                // an assertion fails.
                window.Dispose();
                model.Dispose();
                Bootstrap.ShutDown();
            }

            // The shut-down stops the capture and closes the device.
            Assert.False(session.Engine.IsRunning);
            // Still null after shut-down means the devices hold no open device.
            Assert.Null(session.Devices.Device);
        }

        [Fact]
        public void FirstStartShowsTheUsageStatisticsNotice_OnceAnsweredItIsNotShownAgain()
        {
            var preferences = PreferencesModel.Instance;
            // The flag is saved and cleared so the notice counts as not yet seen, then restored in
            // finally.
            var shown = preferences.UsageStatisticsNoticeShown;
            preferences.UsageStatisticsNoticeShown = false;
            MainWindowRun.StartProgram();
            var model = new MainWindowViewModel();
            var window = new MainWindowView(model);
            try
            {
                // SetupDialogs decides which start-up dialogs to show; with the flag cleared it
                // shows the notice.
                model.SetupDialogs();
                window.Show();
                MainWindowRun.Pump();
                // Clicking the notice answers it, which must close the lightbox and save the flag.
                MainWindowRun.Click(MainWindowRun.Find(window, "UsageStatisticsNotificationView"));

                Assert.Null(LightboxModel.Instance.Current);
                // A new PreferencesModel reading the same file proves the flag reached disk.
                Assert.True(new PreferencesModel(preferences.File).UsageStatisticsNoticeShown);
                // Asking again after the answer must not bring the notice back.
                model.SetupDialogs();
                Assert.Null(LightboxModel.Instance.Current);
            }
            finally
            {
                window.Dispose();
                model.Dispose();
                Bootstrap.ShutDown();
                preferences.UsageStatisticsNoticeShown = shown;
            }
        }
    }
}
