/*
 * Tile for Actions: passes its view model and both resource keys straight to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools {
	public class ActionsToolbarView : MoreToolsItemControl {
		public ActionsToolbarView (ActionsToolbarViewModel vm) : base(vm, "Toolbars.Actions.Label", "IconsImages.MoreTools_Actions_alpha_216x88") {
		}
	}
}
