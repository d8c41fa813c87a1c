namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>Body of the member that holds the main viewport grid (the graphs).</summary>
    public class MainViewportGridMemberBodyViewModel : MemberBodyViewModel
    {
        public MainViewportGridMemberBodyViewModel(MainViewportGridViewModel grid) : base(grid)
        {
        }
    }
}
