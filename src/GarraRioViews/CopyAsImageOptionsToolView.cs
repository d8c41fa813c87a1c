/*
 * Copy-as-image entry for the options panel: OptionsToolPanelBase with the CopyAsImage label
 * resource and a 216x136 icon resource.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class CopyAsImageOptionsToolView : OptionsToolPanelBase
    {
        public CopyAsImageOptionsToolView(CopyAsImageToolViewModel vm) : base(vm, "Toolbars.CopyAsImage.Label", "IconsImages.MoreTools_CopyAsImage_alpha_216x136")
        {

        }

    }
}
