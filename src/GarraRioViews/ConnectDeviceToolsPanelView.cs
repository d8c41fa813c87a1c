/*
 * Connect-device entry for the tools panel: ToolsPanelViewBase with the ConnectDevice label
 * resource and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class ConnectDeviceToolsPanelView : ToolsPanelViewBase
    {
        public ConnectDeviceToolsPanelView(ConnectDeviceToolsPanelViewModel vm) : base(vm, "Toolbars.ConnectDevice.Label", "IconsImages.MoreTools_ConnectDevice_alpha_216x88")
        {

        }
    }
}
