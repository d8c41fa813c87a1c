/*
 * Measurements header that passes its view model, the "Measurements.Title" key and true to
 * MemberHeaderView.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;

namespace GarraRioViews;

internal sealed class MeasurementsMemberHeaderView : MemberHeaderView
{
    public MeasurementsMemberHeaderView(MeasurementsMemberHeaderViewModel vm) : base(vm, "Measurements.Title", true) { }
}
