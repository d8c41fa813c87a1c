/*
 * About entry for the options panel: OptionsToolPanelBase with the About label resource and a
 * 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class AboutOptionsToolView : OptionsToolPanelBase
    {
        public AboutOptionsToolView(AboutToolViewModel vm) : base(vm, "Toolbars.About.Label", "IconsImages.MoreTools_AboutGarraRio_alpha_216x136")
        {

        }
    }
}
