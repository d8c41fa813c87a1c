using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.GraphMember
{
    /// <summary>Header tab of a graph member: the view's name (e.g. "Scope 1").</summary>
    public class GraphMemberHeaderViewModel : MemberHeaderViewModel
    {
        public GraphMemberHeaderViewModel(GraphMemberBodyViewModel body, string name) : base(body, name)
        {
            GraphBody = body;
        }

        public GraphMemberBodyViewModel GraphBody { get; }

        public GraphViewModel Graph => GraphBody.Graph;
    }
}
