/*
 * Print entry for the options panel: OptionsToolPanelBase with the Print label resource and a
 * 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class PrintOptionsToolView : OptionsToolPanelBase
    {
        public PrintOptionsToolView(PrintToolViewModel vm) : base(vm, "Toolbars.Print.Label", "IconsImages.MoreTools_Print_alpha_216x136")
        {

        }
    }
}
