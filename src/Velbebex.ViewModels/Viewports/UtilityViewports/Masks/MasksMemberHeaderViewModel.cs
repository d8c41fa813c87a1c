using Velbebex.ViewModels.Viewports;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Masks
{
    /// <summary>The header of the masks viewport, titled Masks.</summary>
    public class MasksMemberHeaderViewModel : MemberHeaderViewModel
    {
        public MasksMemberHeaderViewModel(MasksMemberBodyViewModel body) : base(body, "Masks")
        {
        }
    }
}
