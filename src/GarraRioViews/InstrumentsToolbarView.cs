/*
 * Internal sealed tile for instruments, giving MoreToolsItemControl its view model, label key and
 * image key.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;
using GarraRio.GTK.MoreTools;

namespace GarraRioViews {
	internal sealed class InstrumentsToolbarView : MoreToolsItemControl {
		public InstrumentsToolbarView (InstrumentsToolbarViewModel vm) : base(vm, "Toolbars.Instruments.Label", "IconsImages.MoreTools_Instruments_alpha_216x88") {
		}
	}
}
