/*
 * Copy-as-text entry for the options panel: OptionsToolPanelBase with the CopyAsText label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class CopyAsTextOptionsToolView : OptionsToolPanelBase
    {
        public CopyAsTextOptionsToolView(CopyAsTextToolViewModel vm) : base(vm, "Toolbars.CopyAsText.Label", "IconsImages.MoreTools_CopyAsText_alpha_216x136")
        {

        }

    }
}
