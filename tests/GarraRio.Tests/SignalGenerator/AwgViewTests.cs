using System.Linq;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.IoC;
using Xunit;

namespace GarraRio.Tests.SignalGenerator
{
    /// <summary>The AWG viewport in the main window as Program builds it.</summary>
    [Collection("Gtk")]
    public class AwgViewTests
    {
        [Fact]
        public void The_zoom_overview_shows_only_while_the_zoom_button_is_on()
        {
            MainWindowRun.Run(window =>
            {
                var awg = VelbebexIoC.Default.Resolve<AwgEditorModel>();
                awg.RequestOpen();
                MainWindowRun.Pump();
                var overview = MainWindowRun.Find(window, "AwgZoomOverviewView");
                Assert.False(overview.Visible);

                awg.ZoomOverviewShowing = true;
                MainWindowRun.Pump();

                Assert.True(overview.Visible);
            });
        }

        [Fact]
        public void Minimising_and_restoring_the_zoom_overview_keeps_its_content_height()
        {
            MainWindowRun.Run(window =>
            {
                var awg = VelbebexIoC.Default.Resolve<AwgEditorModel>();
                awg.RequestOpen();
                MainWindowRun.Pump();
                awg.ZoomOverviewShowing = true;
                MainWindowRun.Pump();
                var overview = MainWindowRun.Find(window, "AwgZoomOverviewView");
                var titleBar = MainWindowRun.Find(overview, "VelbebexTitleBar");
                // The content sits below the title bar; the view asks 100 pixels of height for it.
                var contentBox = (Gtk.Bin)((Gtk.Grid)titleBar.Parent).GetChildAt(0, 1);
                // The left one of the two shown title bar buttons: minimise, then restore (close is right).
                Gtk.Widget LeftButton() => MainWindowRun.Descendants(titleBar).OfType<Gtk.Button>()
                    .Where(b => b.Visible).OrderBy(b => b.Allocation.X).First();

                MainWindowRun.Click(LeftButton());
                Assert.False(contentBox.Visible);
                MainWindowRun.Click(LeftButton());

                Assert.True(contentBox.Visible);
                Assert.Equal(100, contentBox.Child.HeightRequest);
            });
        }
    }
}
