/*
 * Header tab for the connect-detect member: it hands its body and the fixed key
 * Viewports.ConnectDetect to the shared member header base.
 */
namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>Header tab of the connect-detect member.</summary>
    public class ConnectDetectMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ConnectDetectMemberHeaderViewModel(ConnectDetectMemberBodyViewModel body) : base(body, "Viewports.ConnectDetect")
        {
        }
    }
}
