/*
 * Channel labels tile; accepts any MoreToolsViewModelBase and uses a tool window title key, not a
 * Toolbars key, as label.
 */
namespace GarraRio.GTK.MoreTools {
	using Velbebex.ViewModels.MoreTools;

	public class ChannelLabelsToolbarView: MoreToolsItemControl {
		public ChannelLabelsToolbarView (MoreToolsViewModelBase vm)
			: base(vm, "ChannelLabels.ChannelLabelsToolWindowTitle", "IconsImages.MoreTools_ChannelLabels_alpha_216x88") {
		}
	}
		
}
