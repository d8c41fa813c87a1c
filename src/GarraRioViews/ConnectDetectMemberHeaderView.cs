/*
 * Connect-detect header that passes its view model, the "Viewports.ConnectDetect" key and true to
 * MemberHeaderView.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;

namespace GarraRioViews;

internal sealed class ConnectDetectMemberHeaderView : MemberHeaderView
{
    public ConnectDetectMemberHeaderView(ConnectDetectMemberHeaderViewModel vm) : base(vm, "Viewports.ConnectDetect", true) { }
}
