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
    }
}
