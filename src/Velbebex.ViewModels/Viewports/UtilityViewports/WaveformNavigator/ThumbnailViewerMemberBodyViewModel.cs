/*
 * Wraps the navigator's thumbnail viewer as a member body and passes it to the base as the content
 * shown.
 */
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    /// <summary>Body of the waveform navigator member: the buffer thumbnails.</summary>
    public class ThumbnailViewerMemberBodyViewModel : MemberBodyViewModel
    {
        public ThumbnailViewerMemberBodyViewModel(ThumbnailViewerViewModel viewer) : base(viewer)
        {
            Viewer = viewer;
        }

        /// <summary>
        /// The same object given to the base, kept here with its own type.
        /// </summary>
        public ThumbnailViewerViewModel Viewer { get; }
    }
}
