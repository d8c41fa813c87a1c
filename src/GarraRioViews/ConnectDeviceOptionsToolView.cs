/*
 * Connect-device entry for the options panel: OptionsToolPanelBase with the ConnectDevice label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ConnectDeviceOptionsToolView : OptionsToolPanelBase
    {
        public ConnectDeviceOptionsToolView(ConnectDeviceToolViewModel vm) : base(vm, "Toolbars.ConnectDevice.Label", "IconsImages.MoreTools_ConnectDevice_alpha_216x136")
        {

        }
    }
}
