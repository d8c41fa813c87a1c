/*
 * Toggle control for digital sources, laying out its items three per row under the
 * Viewports.DigitalToggle title.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class DigitalToggleView : DataSourceToggleControl
{
    public DigitalToggleView(DigitalToggleViewModel vm) : 
        base(vm, "Viewports.DigitalToggle", 3) {}
}
