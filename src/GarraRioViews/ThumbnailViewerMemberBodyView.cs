/*
 * Shows a thumbnail viewer member body by passing its view model to MemberBodyWidget unchanged.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;

namespace GarraRioViews;

internal sealed class ThumbnailViewerMemberBodyView : MemberBodyWidget
{
    public ThumbnailViewerMemberBodyView(ThumbnailViewerMemberBodyViewModel vm) : base(vm)
    {
    }
}
