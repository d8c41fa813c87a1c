/*
 * A More Tools item that only passes its view model, a title resource key and an icon resource key
 * to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SetupByChannelLabelToolbarView : MoreToolsItemControl
    {
        public SetupByChannelLabelToolbarView(SetupByChannelLabelToolbarViewModel viewModel) :
            base(viewModel, "Toolbars.SetupByChannelLabel.Title", "IconsImages.MoreTools_SetupByChannelLabel_alpha_216x136")
        {
        }
    }
}
