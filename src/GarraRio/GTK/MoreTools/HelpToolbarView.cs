/*
 * Tile for Help: passes its view model and both resource keys straight to MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class HelpToolbarView: MoreToolsItemControl {
		public HelpToolbarView (HelpToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.Help.Label", "IconsImages.MoreTools_Help_alpha_216x88") {
		}
	}
}
