/*
 * Channel-labels tools-panel entry: accepts any MoreToolsViewModelBase and reuses the tool window
 * title resource as its label.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools;

namespace GarraRioViews
{
    internal sealed class ChannelLabelsToolsPanelView : ToolsPanelViewBase
    {
        public ChannelLabelsToolsPanelView(MoreToolsViewModelBase vm) : base(vm, "ChannelLabels.ChannelLabelsToolWindowTitle", "IconsImages.MoreTools_ChannelLabels_alpha_216x88")
        {

        }

    }
}
