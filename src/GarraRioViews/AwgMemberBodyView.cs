/*
 * Shows an Awg member body by handing its view model unchanged to MemberBodyWidget.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;

namespace GarraRioViews
{
    internal sealed class AwgMemberBodyView : MemberBodyWidget
    {
        public AwgMemberBodyView(AwgMemberBodyViewModel vm) : base(vm)
        {
        }
    }
}
