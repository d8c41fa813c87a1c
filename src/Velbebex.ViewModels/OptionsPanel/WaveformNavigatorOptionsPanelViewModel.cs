/*
 * Gathers the waveform navigator settings into one panel: thumbnail size and filter, maximum
 * buffers, capture time and trigger timestamp visibility, timestamp export, overlay and playback.
 * Every child except the overlay is built from the capture session passed in; the overlay view
 * model is resolved from the container. The panel has no logic of its own beyond exposing these
 * children for binding.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.ViewModels.WaveformOverlay;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The waveform navigator options panel: thumbnails, buffers, timestamps, overlay and playback.</summary>
    public class WaveformNavigatorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public WaveformNavigatorOptionsPanelViewModel(CaptureSession session)
        {
            ThumbnailSizeViewModel = new ThumbnailSizeViewModel(session);
            ThumbnailFilterViewModel = new ThumbnailFilterViewModel(session);
            MaxBuffersViewModel = new MaxBuffersViewModel(session);
            CaptureTimeVisibilityOptionViewModel = new CaptureTimeVisibilityOptionViewModel(session);
            TriggerTimestampViewModel = new TriggerTimestampVisibilityViewModel(session);
            ExportTriggerTimestampsViewModel = new ExportTriggerTimestampsViewModel(session);
            // The only child that is not given the session; it is taken from the container
            // instead.
            WaveformOverlayViewModel = VelbebexIoC.Default.Resolve<WaveformOverlayViewModel>();
            CapturePlaybackViewModel = new CapturePlaybackViewModel(session);
        }

        public ThumbnailSizeViewModel ThumbnailSizeViewModel { get; }

        public ThumbnailFilterViewModel ThumbnailFilterViewModel { get; }

        public MaxBuffersViewModel MaxBuffersViewModel { get; }

        public CaptureTimeVisibilityOptionViewModel CaptureTimeVisibilityOptionViewModel { get; }

        public TriggerTimestampVisibilityViewModel TriggerTimestampViewModel { get; }

        public ExportTriggerTimestampsViewModel ExportTriggerTimestampsViewModel { get; }

        public WaveformOverlayViewModel WaveformOverlayViewModel { get; }

        public CapturePlaybackViewModel CapturePlaybackViewModel { get; }
    }
}
