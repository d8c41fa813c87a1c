/*
 * Masks entry for the options panel: OptionsToolPanelBase with the Masks label resource and a
 * 216x136 icon resource.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class MasksOptionsToolView : OptionsToolPanelBase
    {
        public MasksOptionsToolView(MasksToolViewModel vm) : base(vm, "Toolbars.Masks.Label", "IconsImages.MoreTools_Masks_alpha_216x136")
        {

        }
    }
}
