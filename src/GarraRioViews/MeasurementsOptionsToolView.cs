/*
 * Measurements entry for the options panel: OptionsToolPanelBase with the Measurements label
 * resource and a 216x136 icon resource.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class MeasurementsOptionsToolView : OptionsToolPanelBase
    {
        public MeasurementsOptionsToolView(MeasurementsToolViewModel vm) : base(vm, "Toolbars.Measurements.Label", "IconsImages.MoreTools_Measurements_alpha_216x136")
        {

        }
    }
}
