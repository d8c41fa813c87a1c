/*
 * Graph member header that passes its view model, a null key and false to MemberHeaderView.
 */
using Velbebex.ViewModels.Viewports.GraphMember;

namespace GarraRioViews;

internal sealed class GraphMemberHeaderView : MemberHeaderView
{
    public GraphMemberHeaderView(GraphMemberHeaderViewModel vm) : base(vm, null, false) { }
}
