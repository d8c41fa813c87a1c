/*
 * Tile for AutoSetup: hands its view model, label key and image key to MoreToolsItemControl
 * unchanged.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class AutoSetupToolbarView: MoreToolsItemControl {
		public AutoSetupToolbarView (AutoSetupToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.AutoSetup.Label", "IconsImages.MoreTools_AutoSetup_alpha_216x88") {
		}
	}
}
