/*
 * Tile for MathChannels: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class MathChannelsToolbarView: MoreToolsItemControl {
		public MathChannelsToolbarView (MathChannelsToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.MathChannels.Label", "IconsImages.MoreTools_MathsChannels_alpha_216x88") {
		}
	}
}
