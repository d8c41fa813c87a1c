/*
 * Channel toggle built on DataSourceToggleControl with a text key, the number 4 and no
 * context-help key.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class ViewChannelToggleView : DataSourceToggleControl
{
    public ViewChannelToggleView(ViewChannelToggleViewModel vm) :base(vm, "Viewports.ViewportChannelToggle", 4, null) { }
}
