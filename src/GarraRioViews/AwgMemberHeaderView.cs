/*
 * AWG header that hands MemberHeaderView its view model, the "Viewports.Awg" key and true.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;

namespace GarraRioViews;

internal sealed class AwgMemberHeaderView : MemberHeaderView
{
    public AwgMemberHeaderView(AwgMemberHeaderViewModel vm) : base(vm, "Viewports.Awg", true) { }
}
