/*
 * Plain member body view that uses MemberBodyWidget behaviour as is.
 */
using Velbebex.ViewModels.Viewports;

namespace GarraRioViews;

internal sealed class MemberBodyView : MemberBodyWidget
{
    public MemberBodyView(MemberBodyViewModel vm) : base(vm)
    {
    }
}
