/*
 * Channel-labels options entry: accepts any MoreToolsViewModelBase and uses the channel-labels
 * tool window title as its label resource.
 */
using Velbebex.ViewModels.MoreTools;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ChannelLabelsOptionsToolView : OptionsToolPanelBase
    {
        public ChannelLabelsOptionsToolView(MoreToolsViewModelBase vm) : base(vm, "ChannelLabels.ChannelLabelsToolWindowTitle", "IconsImages.MoreTools_ChannelLabels_alpha_216x136")
        {

        }

    }
}
