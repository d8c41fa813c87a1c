/*
 * Connect-detect entry for the options panel: OptionsToolPanelBase with the ConnectDetect label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ConnectDetectOptionsToolView : OptionsToolPanelBase
    {
        public ConnectDetectOptionsToolView(ConnectDetectToolViewModel vm) : base(vm, "Toolbars.ConnectDetect.Label", "IconsImages.MoreTools_ConnectDetect_alpha_216x136")
        {

        }
    }
}
