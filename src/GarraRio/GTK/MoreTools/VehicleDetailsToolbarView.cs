/*
 * Vehicle-details toolbar item: accepts any MoreToolsViewModelBase and uses the VehicleDetails
 * label resource rather than a Toolbars one.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRio.GTK.MoreTools
{
    public class VehicleDetailsToolbarView : MoreToolsItemControl
    {
        public VehicleDetailsToolbarView(MoreToolsViewModelBase vm) : base(vm, "VehicleDetails.VehicleDetails", "IconsImages.MoreTools_VehicleDetails_alpha_216x88")
        {

        }
    }
}
