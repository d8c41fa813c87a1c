/*
 * Connect-detect entry for the tools panel: ToolsPanelViewBase with the ConnectDetect label
 * resource and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class ConnectDetectToolsPanelView : ToolsPanelViewBase
    {
        public ConnectDetectToolsPanelView(ConnectDetectToolsPanelViewModel vm) : base(vm, "Toolbars.ConnectDetect.Label", "IconsImages.MoreTools_ConnectDetect_alpha_216x88")
        {

        }
    }
}
