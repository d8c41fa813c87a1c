/*
 * Holds the waveform overlay's two parts. The on/off view model is built from the overlay model
 * and the range view model from the capture session. Both are disposed along with this one.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformOverlay
{
    /// <summary>The waveform overlay section: on/off and the range of buffers overlaid.</summary>
    public class WaveformOverlayViewModel : ViewModelBase
    {
        public WaveformOverlayViewModel(WaveformOverlayModel model, CaptureSession session)
        {
            EnabledViewModel = new WaveformOverlayEnabledViewModel(model);
            RangeViewModel = new WaveformOverlayRangeViewModel(session);
        }

        public WaveformOverlayEnabledViewModel EnabledViewModel { get; }
        public WaveformOverlayRangeViewModel RangeViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            // Children are disposed only on the disposing path, and always before the base class
            // disposes its own state.
            if (disposing)
            {
                EnabledViewModel.Dispose();
                RangeViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
