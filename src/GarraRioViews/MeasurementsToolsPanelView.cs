/*
 * Measurements entry for the tools panel: ToolsPanelViewBase with the Measurements label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class MeasurementsToolsPanelView : ToolsPanelViewBase
    {
        public MeasurementsToolsPanelView(MeasurementsToolsPanelViewModel vm) : base(vm, "Toolbars.Measurements.Label", "IconsImages.MoreTools_Measurements_alpha_216x88")
        {

        }
    }
}
