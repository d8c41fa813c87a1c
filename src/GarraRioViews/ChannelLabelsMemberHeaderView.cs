/*
 * Channel-labels header that passes its view model, the "Viewports.ChannelLabels" key and true to
 * MemberHeaderView.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;

namespace GarraRioViews;

internal sealed class ChannelLabelsMemberHeaderView : MemberHeaderView
{
    public ChannelLabelsMemberHeaderView(ChannelLabelsMemberHeaderViewModel vm) : base(vm, "Viewports.ChannelLabels", true) { }
}
