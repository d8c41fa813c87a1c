/*
 * Tile for Measurements: its view model, label key and image key go unchanged to
 * MoreToolsItemControl.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools.Toolbar;

	public class MeasurementsToolbarView: MoreToolsItemControl {
		public MeasurementsToolbarView (MeasurementsToolbarViewModel viewModel)
			: base(viewModel, "Toolbars.Measurements.Label", "IconsImages.MoreTools_Measurements_alpha_216x88") {
		}
	}
}
