/*
 * Tile for CopyAsImage: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class CopyAsImageToolbarView: MoreToolsItemControl {
		public CopyAsImageToolbarView (CopyAsImageToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.CopyAsImage.Label", "IconsImages.MoreTools_CopyAsImage_alpha_216x88") {
		}
	}
}
