using Velbebex.ViewModels.Awg;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Awg
{
    /// <summary>Body of the AWG editor viewport member: shows the AWG editor.</summary>
    public class AwgMemberBodyViewModel : MemberBodyViewModel
    {
        public AwgMemberBodyViewModel(AwgViewModel awg) : base(awg)
        {
        }
    }
}
