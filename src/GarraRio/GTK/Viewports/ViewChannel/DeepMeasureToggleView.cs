/*
 * Toggle control for deep-measure sources: a single column of items under the
 * Viewports.DeepMeasureToggle title, with no context-help message.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel
{
    public class DeepMeasureToggleView : DataSourceToggleControl
    {
        public DeepMeasureToggleView(DeepMeasureToggleViewModel vm) : 
            base(vm, "Viewports.DeepMeasureToggle", 1)
        { }
    }
}
