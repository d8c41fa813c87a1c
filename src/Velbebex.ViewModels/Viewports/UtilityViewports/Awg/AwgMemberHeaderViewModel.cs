namespace Velbebex.ViewModels.Viewports.UtilityViewports.Awg
{
    /// <summary>Header tab of the AWG editor viewport member.</summary>
    public class AwgMemberHeaderViewModel : MemberHeaderViewModel
    {
        public AwgMemberHeaderViewModel(AwgMemberBodyViewModel body)
            : base(body, "Viewports.Awg")
        {
        }
    }
}
