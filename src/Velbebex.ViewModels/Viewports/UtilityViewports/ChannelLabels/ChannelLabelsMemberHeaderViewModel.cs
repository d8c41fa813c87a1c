namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// Header tab of the channel-labels viewport member.
    /// </summary>
    public class ChannelLabelsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ChannelLabelsMemberHeaderViewModel(ChannelLabelsMemberBodyViewModel body)
            : base(body, "Viewports.ChannelLabels")
        {
        }
    }
}
