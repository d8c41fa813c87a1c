using Velbebex.GarraRio.Model.Channels;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// Body of the channel-labels viewport member: the label rows of the channels.
    /// </summary>
    public class ChannelLabelsMemberBodyViewModel : MemberBodyViewModel
    {
        public ChannelLabelsMemberBodyViewModel(ChannelSettingsModel model)
            : base(new ChannelLabelsViewportMemberViewModel(model))
        {
        }

        public ChannelLabelsViewportMemberViewModel Labels => (ChannelLabelsViewportMemberViewModel)MemberContent;
    }
}
