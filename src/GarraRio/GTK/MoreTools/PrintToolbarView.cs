/*
 * Print toolbar item: passes its PrintToolbarViewModel, the print label resource and a 216x88 icon
 * resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class PrintToolbarView : MoreToolsItemControl
    {
        public PrintToolbarView(PrintToolbarViewModel viewModel) : base(viewModel, "Toolbars.Print.Label", "IconsImages.MoreTools_Print_alpha_216x88")
        {

        }
    }
}
