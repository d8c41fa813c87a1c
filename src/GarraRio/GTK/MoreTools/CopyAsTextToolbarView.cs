/*
 * Tile for CopyAsText: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class CopyAsTextToolbarView: MoreToolsItemControl {
		public CopyAsTextToolbarView (CopyAsTextToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.CopyAsText.Label", "IconsImages.MoreTools_CopyAsText_alpha_216x88") {
		}
	}
}
