/*
 * Clicks the toolbar's More tools tile and the Viewports tab in the main window and checks which
 * options panel OptionsPanelService holds afterwards. It also checks that the tray logo sits in
 * free space without a badge, and that certain image keys resolve to PNG bytes. Button presses and
 * releases go through SendLeftButton, so the order of press and release can be controlled.
 */
using System.Linq;
using Velbebex.MVVM.Resources;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.MainWindow
{
    /// <summary>
    /// The toolbar's More tools tile and the graph's Viewports tab, clicked in the main window as
    /// Program builds it: the click opens the panel and its release does not reach the window, which
    /// closes the panel on a release outside it. And the image keys of the form "CommonTerms.*" find
    /// their files.
    /// </summary>
    [Collection("Gtk")]
    public class MainWindowToolbarTests
    {
        [Fact]
        public void ToolbarMoreToolsTile_OpensThePanel_AndItsReleaseDoesNotCloseIt()
        {
            Run(window =>
            {
                var tile = Find(window, "MoreToolsToolbarView");
                Click(tile);

                // The release comes after Click, and the More tools panel must still be the
                // current one afterwards.
                Assert.True(SendLeftButton(tile, Gdk.EventType.ButtonRelease));
                Assert.IsType<MoreToolsOptionsPanelViewModel>(OptionsPanelService.Instance.CurrentViewModel);
                Assert.True(Has(window, "MoreToolsOptionsPanelView"));
            });
        }

        [Fact]
        public void ViewportsTab_OpensTheViewportsPanel_AndASecondClickClosesIt()
        {
            Run(window =>
            {
                var tab = Find(window, "MainViewportGridHeaderView");
                // The tab opens its panel on a press followed by a release, so both are sent.
                SendLeftButton(tab, Gdk.EventType.ButtonPress);
                Assert.True(SendLeftButton(tab, Gdk.EventType.ButtonRelease));
                Assert.IsType<ViewportsOptionsPanelViewModel>(OptionsPanelService.Instance.CurrentViewModel);
                Assert.True(Has(window, "ViewportsOptionsPanelView"));

                // A lone press on the open tab is enough to close the panel, leaving no current
                // view model.
                SendLeftButton(tab, Gdk.EventType.ButtonPress);
                Assert.Null(OptionsPanelService.Instance.CurrentViewModel);
            });
        }

        [Fact]
        public void TrayLogo_ShowsInTheRowsSpareWidth_WithoutABadgeWhenNothingIsNew()
        {
            Run(window =>
            {
                var logo = Find(window, "NotificationLogoToolbarView");
                var image = Descendants(logo).OfType<Gtk.Image>().Single();
                var badge = Descendants(logo).OfType<Gtk.Button>().Single();
                // The toolbars are the children of the box named toolbarsHBox, which holds the
                // logo's row.
                var toolbars = ((Gtk.Container)Descendants(window).First(w => w.Name == "toolbarsHBox")).Children;

                Assert.True(image.IsMapped);
                Assert.False(badge.Visible);
                image.TranslateCoordinates(window, 0, 0, out var x, out _);
                foreach (var toolbar in toolbars.Where(t => !(t is GarraRio.GTK.Toolbars.FavouritesToolbarTrayView)))
                {
                    toolbar.TranslateCoordinates(window, 0, 0, out var left, out _);
                    // Each toolbar must end at or before the logo's left edge, or start at or
                    // after its right edge. For example, a toolbar at 100 with width 200 ends at
                    // 300, which clears a logo at 900.
                    Assert.True(left + toolbar.Allocation.Width <= x || left >= x + image.Allocation.Width, toolbar.GetType().Name + " covers the logo");
                }
            });
        }

        [Theory]
        [InlineData("CommonTerms.YellowWarningTriangle")]
        [InlineData("CommonTerms.Spinner")]
        [InlineData("CommonTerms.Logo.Image")]
        public void CommonTermsImageKey_GivesThePngOfItsFile(string key)
        {
            var bytes = new Localizer().GetObject(key) as byte[];

            Assert.NotNull(bytes);
            // More than 200 bytes tells a real file from the small blank image the failure message
            // names; 0x89 is the first byte of the PNG signature.
            Assert.True(bytes.Length > 200, key + " gave the blank image");
            Assert.Equal(0x89, bytes[0]);
        }
    }
}
