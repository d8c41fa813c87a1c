/*
 * Pairs the waveform navigator's body with a header whose title is always the fixed text
 * Viewports.Waveforms, passed to the base.
 */
namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    /// <summary>Header tab of the waveform navigator member.</summary>
    public class ThumbnailViewerMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ThumbnailViewerMemberHeaderViewModel(ThumbnailViewerMemberBodyViewModel body) : base(body, "Viewports.Waveforms")
        {
        }
    }
}
