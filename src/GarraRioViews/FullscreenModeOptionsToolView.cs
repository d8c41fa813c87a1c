/*
 * Fullscreen-mode entry for the options panel: OptionsToolPanelBase with the FullscreenMode label
 * resource and a 216x136 icon resource.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class FullscreenModeOptionsToolView : OptionsToolPanelBase
    {
        public FullscreenModeOptionsToolView(FullscreenModeToolViewModel vm) : base(vm, "Toolbars.FullscreenMode.Label", "IconsImages.MoreTools_FullscreenMode_alpha_216x136")
        {

        }

    }
}
