/*
 * Shows a measurements member body through the shared MemberBodyWidget, adding nothing.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;

namespace GarraRioViews;

internal sealed class MeasurementsMemberBodyView : MemberBodyWidget
{
    public MeasurementsMemberBodyView(MeasurementsMemberBodyViewModel vm) : base(vm)
    {
    }
}
