/*
 * Drives the main window's jobs end to end: closing with its confirmations, starring a favourite
 * tool, placing the options panel, showing a maths channel, the lightbox and the space-key
 * shortcut. Each test hands its body to Run and reaches widgets through Find, Has, Click and Pump.
 * Shared singletons such as ApplicationStateModel, MoreToolsModel and LayoutPreferences are
 * changed inside try blocks and put back in finally, so later tests start from the same state.
 * Dialogs that block the flow are answered by a GLib timeout that polls the toplevel windows. Key
 * presses are built as native GDK events and fed to the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GarraRio.GTK.Controls;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Layouts;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>The main window's jobs, driven in the window as Program builds it.</summary>
    [Collection("Gtk")]
    public class MainWindowJobsTests
    {
        [Fact]
        public void Close_AsksFirst_NoKeepsTheWindow_YesHidesItForProgramsShutdown()
        {
            Run(window =>
            {
                var hidden = false;
                window.Hidden += (s, e) => hidden = true;
                try
                {
                    // Reset here because the field is static and counts across every earlier call
                    // of CloseAndAnswer.
                    FeedbackPrompts = 0;
                    // A busy toolbox makes closing ask the toolbox question, and answering No must
                    // leave the window open.
                    ApplicationStateModel.Instance.ToolboxBusy = true;
                    Assert.Equal("WaveformLibrary.ToolboxBusyConfirmation", CloseAndAnswer(window, yes: false));
                    Assert.True(window.Visible);
                    Assert.Equal(1, FeedbackPrompts);

                    // With the toolbox idle, closing asks the discard question instead, and Yes
                    // hides the window.
                    ApplicationStateModel.Instance.ToolboxBusy = false;
                    Assert.Equal("CommonTerms.DiscardUserDataConfirmation", CloseAndAnswer(window, yes: true));
                    Assert.True(hidden);
                }
                finally
                {
                    // ToolboxBusy lives on a shared singleton, so it is cleared even when an
                    // assertion fails.
                    ApplicationStateModel.Instance.ToolboxBusy = false;
                }
            });
        }

        [Fact]
        public void Star_MakesAToolAFavourite_OnTheToolbarAndInTheToolsPanel_AndKeepsIt()
        {
            var tools = MoreToolsModel.Instance;
            var file = tools.FavouritesFile;
            // Points favourites at a fresh temporary file so the test neither reads nor overwrites
            // the user's real favourites.
            tools.FavouritesFile = Path.Combine(Path.GetTempPath(), "garrario-favourites-" + Path.GetRandomFileName());
            try
            {
                Run(window =>
                {
                    Click(Find(window, "MoreToolsToolsPanelView"));
                    Click(Descendants(Find(window, "PrintOptionsToolView")).OfType<GarraRio.GTK.Controls.Themed.FavouriteStarButton>().Single());

                    Assert.True(Has(Find(window, "FavouritesToolbarTrayView"), "PrintToolbarView"));
                    Assert.True(Has(Find(window, "ToolsPanelView"), "PrintToolsPanelView"));
                    // A new MoreToolsModel reading the same file proves the star was saved and is
                    // not only held in memory.
                    Assert.Contains("Print", new MoreToolsModel { FavouritesFile = tools.FavouritesFile }.Favourites);
                });
            }
            finally
            {
                // Removes the temporary file and restores the path on the shared model, whatever
                // the outcome.
                File.Delete(tools.FavouritesFile);
                tools.FavouritesFile = file;
            }
        }

        [Fact]
        public void OptionsPanel_SitsRightAndFloatsOverTheGraph_AsTheSettingsSay()
        {
            var layout = LayoutPreferences.Instance;
            // Both layout settings are saved first so finally can put them back on the shared
            // LayoutPreferences.
            var (position, behaviour) = (layout.PanelsPosition, layout.PanelsBehaviour);
            try
            {
                layout.PanelsPosition = PanelPosition.Left_Vertical;
                layout.PanelsBehaviour = PanelBehaviour.Embedded;
                Run(window =>
                {
                    var sheet = Find(window, "PropertiesSheetView");
                    var graph = Find(window, "UtilityViewportGridView");
                    // Opening a tools panel shows the properties sheet, so its position and the
                    // graph width can be measured.
                    Click(Find(window, "MeasurementsToolsPanelView"));
                    Settle();
                    // Width of the graph while the panel is embedded beside it, the baseline for
                    // the floating check.
                    var embeddedWidth = graph.Allocation.Width;

                    layout.PanelsPosition = PanelPosition.Right_Vertical;
                    Settle();
                    // In window coordinates the sheet's left edge must lie to the right of the
                    // graph's left edge.
                    Assert.True(X(sheet, window) > X(graph, window));

                    layout.PanelsBehaviour = PanelBehaviour.NotEmbedded;
                    Settle();
                    // Once the panel floats over the graph instead of taking room from it, the
                    // graph gets the width back and grows.
                    Assert.True(graph.Allocation.Width > embeddedWidth);
                });
            }
            finally
            {
                layout.PanelsPosition = position;
                layout.PanelsBehaviour = behaviour;
            }
        }

        [Fact]
        public void PropertiesSheet_ShowsAMathsChannelWhileItIsOn()
        {
            Run(window =>
            {
                var maths = VelbebexIoC.Default.Resolve<MathsModel>();
                var channel = maths.All.First();
                try
                {
                    channel.Active = true;
                    // The view reacts to RaiseChanged, not to Active alone, so both steps and a
                    // Pump are needed before checking.
                    maths.RaiseChanged();
                    Pump();
                    Assert.True(Has(window, "MathsChannelGroupView"));
                }
                finally
                {
                    // Turning the channel off in finally keeps the shared MathsModel clean even if
                    // the first assertion fails.
                    channel.Active = false;
                    maths.RaiseChanged();
                    Pump();
                }
                // Checked after finally has run, so the view must go away once the channel is off.
                Assert.False(Has(window, "MathsChannelGroupView"));
            });
        }

        [Fact]
        public void Lightbox_DimsTheWindow_AndTurnsTheShortcutsOff()
        {
            Run(window =>
            {
                var overlay = Descendants(window).OfType<GarraRio.GTK.MainWindow.LightBoxOverlayView>().Single();
                // The save-file tile opens a lightbox, which must show the overlay and block the
                // keyboard shortcuts.
                Click(Find(window, "SaveFileToolsPanelView"));
                try
                {
                    Assert.True(overlay.IsLightBoxOpen && overlay.Visible);
                    // With shortcuts off, a space key release must not run the start/stop command
                    // at all.
                    Assert.Equal(0, StartStopPresses(window));
                }
                finally
                {
                    // Closes the lightbox on the shared LightboxModel so later tests start without
                    // an overlay.
                    LightboxModel.Instance.Close();
                    Pump();
                }
                Assert.False(overlay.IsLightBoxOpen);
            });
        }

        [Fact]
        public void SpaceKey_RunsTheStartStopShortcut()
        {
            // With nothing blocking the shortcuts, one space release runs the command exactly
            // once.
            Run(window => Assert.Equal(1, StartStopPresses(window)));
        }

        /// <summary>
        /// Gives the window a space key release and counts the runs of the start/stop command, whose
        /// registration (the capture engine's toggle) is put back afterwards.
        /// </summary>
        private static int StartStopPresses(Gtk.Window window)
        {
            var shortcuts = KeyboardShortcutsModel.Instance;
            var count = 0;
            // Replaces the registered command with a counter, so the count shows only runs caused
            // by this key event.
            shortcuts.RegisterCommand("StartStopCapture", () => count++);
            try
            {
                // Gdk.EventKey wraps the native event that gdk_event_new allocates, and its Window
                // is set to the main window's GDK window so the event is addressed to it.
                var evnt = new Gdk.EventKey(gdk_event_new(Gdk.EventType.KeyRelease)) { KeyValue = (uint)Gdk.Key.space, Window = window.Window };
                window.ProcessEvent(evnt);
                // Lets the main loop run whatever the key release queued before the count is read.
                Pump();
            }
            finally
            {
                shortcuts.RegisterCommand("StartStopCapture", VelbebexIoC.Default.Resolve<CaptureSession>().Engine.Toggle);
            }
            return count;
        }

        /// <summary>
        /// Counts feedback dialogs answered by CloseAndAnswer; static so the timeout callback can
        /// raise it.
        /// </summary>
        private static int FeedbackPrompts;

        /// <summary>Asks the window to close as a window manager does, answers the confirmation, returns its message key.</summary>
        private static string CloseAndAnswer(Gtk.Window window, bool yes)
        {
            var localizer = VelbebexIoC.Default.Resolve<Localizer>();
            string text = null;
            // Polls every 50 ms; returning true keeps the timeout alive, false removes it once the
            // confirmation is answered. It is added before Close so it is already polling when a
            // dialog appears, even if that happens inside Close.
            GLib.Timeout.Add(50, () =>
            {
                // The feedback prompt that closing shows first (unless "do not show again" was ticked) is answered No.
                var feedback = Gtk.Window.ListToplevels().FirstOrDefault(t => t.Visible && t.GetType().Name == "FeedbackDialog");
                if (feedback != null)
                {
                    FeedbackPrompts++;
                    // The second FixedButton is clicked, and true is returned so polling goes on
                    // until the confirmation appears.
                    Descendants(feedback).OfType<FixedButton>().ElementAt(1).Click();
                    return true;
                }

                var dialog = Gtk.Window.ListToplevels().FirstOrDefault(t => t.Visible && t.GetType().Name == "ConfirmationDialog");
                if (dialog == null)
                {
                    return true;
                }
                // The message is taken as the first label longer than 20 characters, which skips
                // short labels such as titles.
                text = Descendants(dialog).OfType<Gtk.Label>().Select(l => l.Text).First(t => t.Length > 20);
                // Button 0 answers Yes and button 1 answers No.
                Descendants(dialog).OfType<FixedButton>().ElementAt(yes ? 0 : 1).Click();
                return false;
            });
            window.Close();
            // Waits at most 100 rounds of 20 ms, about 2 seconds, for the confirmation to be
            // answered.
            for (var i = 0; i < 100 && text == null; i++)
            {
                Pump();
                System.Threading.Thread.Sleep(20);
            }
            // One more Pump lets the answer's effects, such as hiding the window, run before the
            // caller checks them.
            Pump();
            // Maps the captured text back to its resource key by comparing localized strings;
            // gives null if no dialog was answered or neither text matches.
            return new[] { "WaveformLibrary.ToolboxBusyConfirmation", "CommonTerms.DiscardUserDataConfirmation" }
                .FirstOrDefault(k => localizer.GetString(k) == text);
        }

        /// <summary>Lets the main loop run for a few frames, so that the window is laid out again.</summary>
        private static void Settle()
        {
            // 20 rounds of 20 ms give about 400 ms of main-loop time for the new layout to be
            // allocated.
            for (var i = 0; i < 20; i++)
            {
                Pump();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Gives the widget's left edge in the window's coordinates, so two widgets' horizontal
        /// order can be compared.
        /// </summary>
        private static int X(Gtk.Widget widget, Gtk.Widget window)
        {
            widget.TranslateCoordinates(window, 0, 0, out var x, out _);
            return x;
        }

        /// <summary>
        /// Loads gdk_event_new from the GDK 3 shared library so a blank native event of the given
        /// type can be created.
        /// </summary>
        [DllImport("libgdk-3.so.0")]
        private static extern IntPtr gdk_event_new(Gdk.EventType type);
    }
}
