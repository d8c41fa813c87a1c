/*
 * Instruments entry for the options panel: OptionsToolPanelBase with the Instruments label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class InstrumentsOptionsToolView : OptionsToolPanelBase
    {
        public InstrumentsOptionsToolView(InstrumentsToolViewModel vm) : base(vm, "Toolbars.Instruments.Label", "IconsImages.MoreTools_Instruments_alpha_216x136")
        {

        }

    }
}
