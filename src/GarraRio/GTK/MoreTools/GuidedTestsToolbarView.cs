/*
 * Guided tests tile; accepts any GuidedTestsViewModelBase and passes it with its label and image
 * keys.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools;

	public class GuidedTestsToolbarView: MoreToolsItemControl {
		public GuidedTestsToolbarView (GuidedTestsViewModelBase vm)
			: base(vm, "Toolbars.GuidedTests.Label", "IconsImages.MoreTools_GuidedTests_alpha_216x88") {
		}
	}
}
