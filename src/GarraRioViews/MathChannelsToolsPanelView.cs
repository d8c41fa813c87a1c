/*
 * Math-channels entry for the tools panel: ToolsPanelViewBase with the MathChannels label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class MathChannelsToolsPanelView : ToolsPanelViewBase
    {
        public MathChannelsToolsPanelView(MathChannelsToolsPanelViewModel vm) : base(vm, "Toolbars.MathChannels.Label", "IconsImages.MoreTools_MathsChannels_alpha_216x88")
        {

        }
    }
}
