/*
 * Clicks tiles in the tools panel and in the More tools panel of the main window and checks that
 * OptionsPanelService then holds the matching options panel view model and that its view is shown.
 */
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>The tiles of the tools panel and of More tools, clicked in the main window as Program builds it.</summary>
    [Collection("Gtk")]
    public class ToolTilesTests
    {
        [Fact]
        public void ToolsPanelTileOpensItsToolsOptionsPanel()
        {
            MainWindowRun.Run(window =>
            {
                MainWindowRun.Click(MainWindowRun.Find(window, "MeasurementsToolsPanelView"));

                Assert.IsType<MeasurementsOptionsPanelViewModel>(OptionsPanelService.Instance.CurrentViewModel);
                Assert.True(MainWindowRun.Has(window, "MeasurementsOptionsPanelView"));
            });
        }

        [Fact]
        public void MoreToolsTileOpensThePanelOfTools_AndATileThereOpensItsTool()
        {
            MainWindowRun.Run(window =>
            {
                MainWindowRun.Click(MainWindowRun.Find(window, "MoreToolsToolsPanelView"));
                Assert.IsType<MoreToolsOptionsPanelViewModel>(OptionsPanelService.Instance.CurrentViewModel);

                // A tile inside the More tools panel replaces that panel with its own tool's
                // panel.
                MainWindowRun.Click(MainWindowRun.Find(window, "RulersOptionsToolView"));
                Assert.IsType<RulersOptionsPanelViewModel>(OptionsPanelService.Instance.CurrentViewModel);
            });
        }
    }
}
