/*
 * Tile for ConnectDetect: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class ConnectDetectToolbarView: MoreToolsItemControl {
		public ConnectDetectToolbarView (ConnectDetectToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.ConnectDetect.Label", "IconsImages.MoreTools_ConnectDetect_alpha_216x88") {
		}
	}
}
