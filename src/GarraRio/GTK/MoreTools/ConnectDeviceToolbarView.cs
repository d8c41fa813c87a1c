/*
 * Tile for ConnectDevice: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools {
	public class ConnectDeviceToolbarView : MoreToolsItemControl {
		public ConnectDeviceToolbarView (ConnectDeviceToolbarViewModel viewModel) : base(viewModel, "Toolbars.ConnectDevice.Label", "IconsImages.MoreTools_ConnectDevice_alpha_216x88") {
		}
	}
}
