/*
 * Default member body view; it relies entirely on MemberBodyWidget behaviour.
 */
using Velbebex.ViewModels.Viewports;

namespace GarraRioViews;

internal sealed class DefaultMemberBodyView : MemberBodyWidget
{
    public DefaultMemberBodyView(MemberBodyViewModel vm) : base(vm)
    {
    }
}
