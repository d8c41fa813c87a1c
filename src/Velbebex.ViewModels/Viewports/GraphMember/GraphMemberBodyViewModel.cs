using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.GraphMember
{
    /// <summary>Body of a graph member: shows its graph.</summary>
    public class GraphMemberBodyViewModel : MemberBodyViewModel
    {
        public GraphMemberBodyViewModel(GraphViewModel graph) : base(graph)
        {
            Graph = graph;
        }

        public GraphViewModel Graph { get; }
    }
}
