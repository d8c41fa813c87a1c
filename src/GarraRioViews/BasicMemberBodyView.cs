/*
 * Shows a basic member body using the shared MemberBodyWidget behaviour as is.
 */
using Velbebex.ViewModels.Viewports;

namespace GarraRioViews;

internal sealed class BasicMemberBodyView : MemberBodyWidget
{
    public BasicMemberBodyView(MemberBodyViewModel vm) : base(vm)
    {
    }
}
