namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    /// <summary>
    /// The header of the serial decoding table's viewport member; its title is the name given
    /// (the decoder's), not a fixed text.
    /// </summary>
    public class SerialDecodingTableMemberHeaderViewModel : MemberHeaderViewModel
    {
        public SerialDecodingTableMemberHeaderViewModel(SerialDecodingTableMemberBodyViewModel body, string name = null) : base(body, name)
        {
        }
    }
}
