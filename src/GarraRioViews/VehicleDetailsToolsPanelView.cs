/*
 * Vehicle-details tools-panel entry: accepts any MoreToolsViewModelBase and uses the
 * VehicleDetails label resource.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRioViews
{
    internal sealed class VehicleDetailsToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public VehicleDetailsToolsPanelView(MoreToolsViewModelBase vm) : base(vm, "VehicleDetails.VehicleDetails", "IconsImages.MoreTools_VehicleDetails_alpha_216x88")
        {

        }
    }
}
