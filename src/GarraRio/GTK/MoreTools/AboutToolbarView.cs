/*
 * Tile for About: hands its view model, label key and image key to MoreToolsItemControl unchanged.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class AboutToolbarView: MoreToolsItemControl {
		public AboutToolbarView (AboutToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.About.Label", "IconsImages.MoreTools_AboutGarraRio_alpha_216x88") {
		}
	}
}
