using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    /// <summary>
    /// Body of the serial decoding table viewport member: shows the content view model it is given.
    /// </summary>
    public class SerialDecodingTableMemberBodyViewModel : MemberBodyViewModel
    {
        public SerialDecodingTableMemberBodyViewModel(ViewModelBase memberContent) : base(memberContent)
        {
        }
    }
}
