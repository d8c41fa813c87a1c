using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>
    /// Body of the connect-detect viewport member: shows the content view model it is given.
    /// </summary>
    public class ConnectDetectMemberBodyViewModel : MemberBodyViewModel
    {
        public ConnectDetectMemberBodyViewModel(ViewModelBase memberContent) : base(memberContent)
        {
        }
    }
}
