/*
 * Help entry for the options panel: OptionsToolPanelBase with the Help label resource and a
 * 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class HelpOptionsToolView : OptionsToolPanelBase
    {
        public HelpOptionsToolView(HelpToolViewModel vm) : base(vm, "Toolbars.Help.Label", "IconsImages.MoreTools_Help_alpha_216x136")
        {

        }

    }
}
