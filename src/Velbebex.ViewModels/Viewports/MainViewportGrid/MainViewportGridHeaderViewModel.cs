using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// Header of the main viewport grid member; it cannot be torn off or closed. Selecting it
    /// opens, or closes, the Viewports options panel.
    /// </summary>
    public class MainViewportGridHeaderViewModel : MemberHeaderViewModel
    {
        public MainViewportGridHeaderViewModel(MainViewportGridMemberBodyViewModel body) : base(body, "Viewports.MainGrid".Translate())
        {
            CanTear = false;
            CanClose = false;
        }

        protected override void Select()
        {
            base.Select();
            MoreToolsModel.Instance.TryOpen("Viewports");
        }
    }
}
