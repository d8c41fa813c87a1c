/*
 * Deep measure tile; accepts any MoreToolsViewModelBase and passes it with its label and image
 * keys.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools;

	public class DeepMeasureToolbarView: MoreToolsItemControl {
		public DeepMeasureToolbarView (MoreToolsViewModelBase vm)
			: base(vm, "Toolbars.DeepMeasure.Label", "IconsImages.MoreTools_DeepMeasure_alpha_216x88") {
		}
	}
}
