/*
 * Tile for DefaultSetup: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class DefaultSetupToolbarView: MoreToolsItemControl {
		public DefaultSetupToolbarView (DefaultSetupToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.DefaultSetup.Label", "IconsImages.MoreTools_DefaultSetup_alpha_216x88") {
		}
	}
}
