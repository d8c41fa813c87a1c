/*
 * Tile for FullscreenMode: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class FullscreenModeToolbarView: MoreToolsItemControl {
		public FullscreenModeToolbarView (FullscreenModeToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.FullscreenMode.Label", "IconsImages.MoreTools_FullscreenMode_alpha_216x88") {
		}
	}
}
