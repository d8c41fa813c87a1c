/*
 * Checks how viewport members move between the main window and floating windows. A graph can be
 * torn into its own window, docked back to the left or as a tab, shown full screen, or closed with
 * its window. It also covers a scope per channel, the Notes and Channel labels rows, and the reset
 * tool's confirmation. Tear and dock commands read a view register, so Register first records the
 * member's header view by reflection, as a drag would. Dialogs are answered by a GLib timeout that
 * polls the toplevels.
 */
using System.Linq;
using System.Reflection;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Windows;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.Viewports.Enums;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>
    /// Viewport members floated, docked and in full screen (job 9), and the tools of the main
    /// window that show rows under the graphs or ask first, in the window as Program builds it.
    /// </summary>
    [Collection("Gtk")]
    public class ViewportMembersTests
    {
        /// <summary>
        /// Resolved from the container on each use, so it always follows the current registration.
        /// </summary>
        private static UtilityViewportGridViewModel Grids => VelbebexIoC.Default.Resolve<UtilityViewportGridViewModel>();

        /// <summary>
        /// True while any ViewportGridWindow toplevel is visible, which is how a floating graph
        /// shows.
        /// </summary>
        private static bool FloatingWindowShown =>
            Gtk.Window.ListToplevels().OfType<ViewportGridWindow>().Any(w => w.Visible);

        [Fact]
        public void Graph_FloatsInItsOwnWindow_DocksBackBesideTheOther_AndTheGraphsGoFullScreenAndBack()
        {
            Run(window =>
            {
                var main = Grids.Main;
                var first = main.MainGrid.Viewports[0].MemberHeaders[0];
                // The only member of the only viewport cannot be torn off.
                Assert.False(first.CanTear);
                var second = main.AddView(InstrumentKind.Scope).MemberHeaders[0];
                Pump();
                // Once a second view exists, its member may be torn off.
                Assert.True(second.CanTear);

                // What the header view runs when its tab is dragged out.
                Register("DockRequestRegister", second);
                second.TearCommand.Execute(null);
                Pump();
                // Tearing makes a second grid for the floating window and leaves one viewport in
                // the main grid.
                Assert.Equal(2, main.ViewportGrids.Count);
                Assert.Single(main.MainGrid.Viewports);
                Assert.True(FloatingWindowShown);

                // What the viewport view runs when the tab is dropped on its left glyph.
                Register("ViewRequestRegister", second);
                second.DockCommand.Execute(null);
                // Docking to the left of the remaining viewport puts the returning member first in
                // the main grid.
                main.MainGrid.Viewports[0].DockCommand.Execute(new DockingRequest(second.MemberId, DockPosition.Left));
                Pump();
                Assert.Single(main.ViewportGrids);
                Assert.Same(second, main.MainGrid.Viewports[0].MemberHeaders[0]);
                Assert.False(second.IsFloating);
                Assert.False(FloatingWindowShown);

                // TryOpen toggles full screen, so the first call enters it and the second leaves
                // it.
                MoreToolsModel.Instance.TryOpen("FullscreenMode");
                Pump();
                Assert.True(FullscreenMode.IsFullscreen);
                // In full screen the graphs are shown in a ViewportGridWindow that carries the
                // exit control.
                Assert.True(Gtk.Window.ListToplevels().OfType<ViewportGridWindow>().Any(w => w.Visible && Has(w, "ExitFullScreenControl")));

                MoreToolsModel.Instance.TryOpen("FullscreenMode");
                Pump();
                Assert.False(FullscreenMode.IsFullscreen);
                Assert.False(FloatingWindowShown);
                // Leaving full screen must put the grid host back in the main window.
                Assert.True(Has(window, "ViewportGridHost"));
            });
        }

        [Fact]
        public void Graph_DroppedOnTheCentreGlyph_JoinsTheViewportAsATab_AndOnlyTheSelectedTabShowsItsBody()
        {
            Run(window =>
            {
                var main = Grids.Main;
                var first = main.MainGrid.Viewports[0].MemberHeaders[0];
                var second = main.AddView(InstrumentKind.Scope).MemberHeaders[0];
                Pump();
                Register("DockRequestRegister", second);
                second.TearCommand.Execute(null);
                Pump();

                Register("ViewRequestRegister", second);
                second.DockCommand.Execute(null);
                // Tabbed docking joins the member to the existing viewport instead of making a new
                // one.
                main.MainGrid.Viewports[0].DockCommand.Execute(new DockingRequest(second.MemberId, DockPosition.Tabbed));
                Pump();
                Assert.Single(main.ViewportGrids);
                // The docked member is added after the first, and it becomes the selected tab
                // whose body is visible.
                Assert.Equal(new[] { first, second }, main.MainGrid.Viewports.Single().MemberHeaders);
                Assert.True(second.Body.IsVisible && !first.Body.IsVisible);

                first.SelectCommand.Execute(null);
                Assert.True(first.Body.IsVisible && !second.Body.IsVisible);

                // Closing the selected tab must leave the other as the single member, and its body
                // visible.
                first.CloseCommand.Execute(null);
                Pump();
                Assert.Same(second, main.MainGrid.Viewports.Single().MemberHeaders.Single());
                Assert.True(second.Body.IsVisible);
            });
        }

        [Fact]
        public void ScopePerChannel_GivesEachEnabledChannelItsOwnScopeView()
        {
            Run(window =>
            {
                var main = Grids.Main;
                // Made directly over the session and main grid, so it is disposed at the end.
                var panel = new ViewportsOptionsPanelViewModel(VelbebexIoC.Default.Resolve<CaptureSession>(), main);
                Assert.True(panel.XAxisToggleIsVisible);
                // OnePerViewport makes one scope view for each enabled channel.
                panel.LayoutViewsViewModel.OnePerViewport.Execute(null);
                Pump();
                var graphs = main.Graphs;
                Assert.Equal(2, graphs.Length); // the demo's A and B
                // Each graph shows only its own channel: graph 0 channel 0, graph 1 channel 1.
                Assert.True(graphs[0].IsChannelVisible(0) && !graphs[0].IsChannelVisible(1));
                Assert.True(graphs[1].IsChannelVisible(1) && !graphs[1].IsChannelVisible(0));
                panel.Dispose();
            });
        }

        [Fact]
        public void ClosingAFloatingWindow_ClosesItsGraph()
        {
            Run(window =>
            {
                var main = Grids.Main;
                var second = main.AddView(InstrumentKind.Scope).MemberHeaders[0];
                Pump();
                Register("DockRequestRegister", second);
                second.TearCommand.Execute(null);
                Pump();

                // Grid 1 is the floating one made by the tear; closing it must dispose its member
                // and remove the window.
                main.ViewportGrids[1].CloseGrid.Execute(null);
                Pump();
                Assert.Single(main.ViewportGrids);
                Assert.Single(main.MainGrid.Viewports);
                Assert.True(second.IsDisposed);
                Assert.False(FloatingWindowShown);
            });
        }

        /// <summary>Records the member's header view in the view register, as its drag does before the command runs.</summary>
        private static void Register(string registerName, MemberHeaderViewModel header)
        {
            // The register type is looked up in the views assembly, found through FixedButton, and
            // a missing type throws.
            var registerType = typeof(FixedButton).Assembly.GetType("GarraRioViews." + registerName, true);
            // The view is the widget, in any toplevel, whose MemberId property equals the header's
            // id.
            var view = Gtk.Window.ListToplevels().SelectMany(Descendants)
                .First(w => w.GetType().GetProperty("MemberId")?.GetValue(w) is System.Guid id && id == header.MemberId);
            // The viewport views keep the register of the first start in a static field.
            var register = typeof(FixedButton).Assembly.GetType("GarraRioViews.ViewportView", true)
                .GetField(registerName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Records the request through the register's RegisterRequest, which the tear and dock
            // commands read.
            registerType.GetMethod("RegisterRequest").Invoke(register, new object[] { view, null, true });
        }

        [Fact]
        public void NotesAndChannelLabelsTools_ShowTheirRowsUnderTheGraphs_AndHideThemAgain()
        {
            Run(window =>
            {
                var rows = Grids.ViewportGrid.Viewports;
                // Opening Notes and Channel labels each adds a row under the graphs.
                MoreToolsModel.Instance.TryOpen("Notes");
                Assert.True(MoreToolsModel.Instance.TryOpen("ChannelLabels"));
                Pump();
                Assert.Contains(rows, v => v.MemberHeaders[0] is NotesMemberHeaderViewModel);
                Assert.Contains(rows, v => v.MemberHeaders[0] is ChannelLabelsMemberHeaderViewModel);
                Assert.True(Has(window, "NotesView"));
                Assert.True(Has(window, "ChannelLabelsViewportMemberView"));

                // A second TryOpen of Notes hides its row, and the Channel labels row is closed by
                // its header, leaving one row.
                MoreToolsModel.Instance.TryOpen("Notes");
                rows.First(v => v.MemberHeaders[0] is ChannelLabelsMemberHeaderViewModel).MemberHeaders[0].CloseCommand.Execute(null);
                Pump();
                Assert.Single(rows);
                Assert.False(Has(window, "NotesView"));
            });
        }

        [Fact]
        public void ResetConfiguration_AsksFirst_AndOnlyYesResetsTheChannels()
        {
            Run(window =>
            {
                var channel = VelbebexIoC.Default.Resolve<ChannelSettingsModel>().Channels[0];
                // A non-empty label shows whether the reset touched the channels.
                channel.Label = "Crank sensor";

                // No must leave the label as it was; Yes must clear it to an empty string.
                Answer(() => MoreToolsModel.Instance.TryOpen("ResetConfiguration"), yes: false);
                Assert.Equal("Crank sensor", channel.Label);

                Answer(() => MoreToolsModel.Instance.TryOpen("ResetConfiguration"), yes: true);
                Assert.Equal(string.Empty, channel.Label);
            });
        }

        /// <summary>Runs what asks the question and answers it in the confirmation dialog.</summary>
        private static void Answer(System.Action ask, bool yes)
        {
            var answered = false;
            // Polls every 50 ms; returning true keeps the timeout running until a
            // ConfirmationDialog is visible, and false removes it. Button 0 is Yes and button 1 is
            // No.
            GLib.Timeout.Add(50, () =>
            {
                var dialog = Gtk.Window.ListToplevels().FirstOrDefault(t => t.Visible && t.GetType().Name == "ConfirmationDialog");
                if (dialog == null) return true;
                Descendants(dialog).OfType<FixedButton>().ElementAt(yes ? 0 : 1).Click();
                answered = true;
                return false;
            });
            // The question is asked only after the timeout is in place, so the dialog is answered
            // even if asking blocks.
            ask();
            // Waits at most 100 rounds of 20 ms, about 2 seconds, for the answer.
            for (var i = 0; i < 100 && !answered; i++)
            {
                Pump();
                System.Threading.Thread.Sleep(20);
            }

            Pump();
            // A dialog that never appeared fails here instead of letting the test pass unanswered.
            Assert.True(answered);
        }
    }
}
