/*
 * Tests keyboard shortcuts from the model up to the dialog. The first test registers the demo
 * session's toggle as a named command, attaches the shortcut model to a keyboard service and
 * switches configuration through the view model. This is the same registration path the program
 * uses. The second test opens the manage shortcuts dialog in a running main window and measures
 * its list. Each instance has its own preferences file, which is deleted on dispose.
 */
using System;
using System.IO;
using System.Linq;
using GarraRio.GTK.Controls.Themed;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.Services.EventPublishers;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Settings.Shortcuts;
using Xunit;

namespace GarraRio.Tests.Settings
{
    [Collection("Gtk")]
    public class KeyboardShortcutsTests : IDisposable
    {
        /// <summary>
        /// A unique name for each instance keeps runs from reading each other's saved shortcut
        /// configuration.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "GarraRioShortcuts_" + Guid.NewGuid().ToString("N") + ".txt");

        public void Dispose()
        {
            if (File.Exists(_file)) File.Delete(_file);
        }

        [Fact]
        public void TheChosenConfigurationsStartStopKeyTogglesCapture()
        {
            var session = new CaptureSession(new DemoDeviceDriver());
            Assert.True(session.Devices.OpenFirst());
            var shortcuts = new KeyboardShortcutsModel(new PreferencesModel(_file));
            var keyboard = new KeyboardService();
            shortcuts.RegisterCommand("StartStopCapture", session.Engine.Toggle);
            shortcuts.Attach(keyboard);

            // The configuration is switched through the view model. In the "Alternative" set,
            // Return drives the registered command and space is left unhandled.
            new ManageShortcutsViewModel(shortcuts).ShortcutConfiguration = "Alternative";

            Assert.True(keyboard.HandleKeySequence("Return"));
            Assert.True(session.Engine.IsRunning);
            Assert.False(keyboard.HandleKeySequence("space"));
            // A second toggle stops the engine that Return started.
            session.Engine.Toggle();
        }

        [Fact]
        public void TheManageShortcutsDialogShowsItsWholeListWithoutScrolling()
        {
            MainWindowRun.Run(window =>
            {
                Assert.True(MoreToolsModel.Instance.TryOpen("Settings"));
                MainWindowRun.Pump();
                MainWindowRun.Click(MainWindowRun.Find(window, "KeyboardShortcutsView"));

                var dialog = MainWindowRun.Find(window, "ManageShortcutsDialog");
                var list = MainWindowRun.Descendants(dialog).OfType<ThemedSlider>().Single().GetScrolledWindow.Vadjustment;
                Assert.True(MainWindowRun.Has(dialog, "ShortcutRowView"));
                // Upper is the list's full height and PageSize the visible height. Upper at or
                // below PageSize means no scrolling, and Upper above zero rules out an empty or
                // unlaid list.
                Assert.True(list.Upper > 0 && list.Upper <= list.PageSize, $"list {list.Upper} px in {list.PageSize} px");

                // Clicking the dialog's last button must leave the lightbox closed.
                MainWindowRun.Descendants(dialog).OfType<GarraRio.GTK.Controls.FixedButton>().Last().Click();
                MainWindowRun.Pump();
                Assert.False(LightboxModel.Instance.IsOpen);
            });
        }
    }
}
