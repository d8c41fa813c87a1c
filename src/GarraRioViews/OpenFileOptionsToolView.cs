/*
 * Open-file entry for the options panel: OptionsToolPanelBase with the open-menu label resource
 * and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class OpenFileOptionsToolView : OptionsToolPanelBase
    {
        public OpenFileOptionsToolView(OpenFileToolViewModel vm) : base(vm, "Toolbars.OpenMenuLabel", "IconsImages.MoreTools_Open_alpha_216x136")
        {

        }

    }
}
