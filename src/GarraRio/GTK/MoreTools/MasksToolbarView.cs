/*
 * Tile for Masks: passes its view model and both resource keys straight to MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class MasksToolbarView: MoreToolsItemControl {
		public MasksToolbarView (MasksToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.Masks.Label", "IconsImages.MoreTools_Masks_alpha_216x88") {
		}
	}
}
