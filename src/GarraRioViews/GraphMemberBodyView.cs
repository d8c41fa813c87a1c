/*
 * Shows a graph member body using only MemberBodyWidget behaviour.
 */
using Velbebex.ViewModels.Viewports.GraphMember;

namespace GarraRioViews;

internal sealed class GraphMemberBodyView : MemberBodyWidget
{
    public GraphMemberBodyView(GraphMemberBodyViewModel vm) : base(vm)
    {
    }
}
