/*
 * Viewports toolbar item: accepts any MoreToolsViewModelBase and pairs it with the viewports label
 * and icon resources.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRio.GTK.MoreTools
{
        public class ViewportsToolbarView : MoreToolsItemControl
    {
        public ViewportsToolbarView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.Viewports.Label", "IconsImages.MoreTools_Viewports_alpha_216x88")
        {

        }
    }
}
