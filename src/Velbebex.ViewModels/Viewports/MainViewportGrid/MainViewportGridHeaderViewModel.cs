namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>Header of the main viewport grid member; it cannot be torn off or closed.</summary>
    public class MainViewportGridHeaderViewModel : MemberHeaderViewModel
    {
        public MainViewportGridHeaderViewModel(MainViewportGridMemberBodyViewModel body) : base(body, "Viewports.MainGrid")
        {
            CanTear = false;
            CanClose = false;
        }
    }
}
