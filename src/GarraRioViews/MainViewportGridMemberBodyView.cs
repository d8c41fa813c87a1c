/*
 * Shows the main viewport grid body and turns NoShowAll back off after the base constructor set
 * it, so ShowAll reaches it.
 */
using System.Linq.Expressions;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace GarraRioViews;

internal sealed class MainViewportGridMemberBodyView : MemberBodyWidget
{
    public MainViewportGridMemberBodyView(MainViewportGridMemberBodyViewModel vm) : base(vm)
    {
        NoShowAll = false;
    }
}
