/*
 * Shows a channel labels member body through the shared MemberBodyWidget, adding nothing.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;

namespace GarraRioViews;

internal sealed class ChannelLabelsMemberBodyView : MemberBodyWidget
{
    public ChannelLabelsMemberBodyView(ChannelLabelsMemberBodyViewModel vm) : base(vm)
    {
    }
}
