/*
 * X-axis toggle on DataSourceToggleControl that accepts any DataSourceToggleViewModelBase, with a
 * text key, 4 and no help key.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class XAxisToggleView : DataSourceToggleControl
{
    public XAxisToggleView(DataSourceToggleViewModelBase vm):base(vm, "Viewports.XAxisLabel", 4, null) { }
}
