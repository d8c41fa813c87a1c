/*
 * Opens the Connect Device tool from the main window and checks that it shows the device selection
 * dialog with its view built in the window. It then checks that the close command shuts the
 * lightbox again.
 */
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.ViewModels.Dialogs;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.Capture
{
    /// <summary>The device dialogs, opened in the main window as the tools open them.</summary>
    [Collection("Gtk")]
    public class DeviceDialogTests
    {
        [Fact]
        public void ConnectDeviceOpensTheDeviceListAndOkClosesIt()
        {
            Run(window =>
            {
                Assert.True(MoreToolsModel.Instance.TryOpen("ConnectDevice"));
                // Each Pump lets the Gtk loop process the command before the lightbox is checked.
                Pump();
                var selection = Assert.IsType<DeviceSelectionViewModel>(LightboxModel.Instance.Current);
                Assert.True(Has(window, "DeviceSelectionView"));
                selection.CloseCommand.Execute(null);
                Pump();
                Assert.False(LightboxModel.Instance.IsOpen);
            });
        }
    }
}
