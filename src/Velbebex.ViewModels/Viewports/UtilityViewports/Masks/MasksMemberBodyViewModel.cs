using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Viewports;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Masks
{
    /// <summary>The body of the masks viewport: the test result tiles of the applied masks.</summary>
    public class MasksMemberBodyViewModel : MemberBodyViewModel
    {
        public MasksMemberBodyViewModel(MasksLozengesViewModel lozenges) : base(lozenges)
        {
            Lozenges = lozenges;
        }

        public MasksLozengesViewModel Lozenges { get; }
    }
}
