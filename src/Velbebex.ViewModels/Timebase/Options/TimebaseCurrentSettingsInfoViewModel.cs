/*
 * Shows the timebase's sample interval and sample rate as engineering numbers with units. Both are
 * recomputed on every read, and the view is told to re-read them whenever the timebase raises
 * Changed.
 */
using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Timebase.Options
{
    /// <summary>The sample interval and sample rate that follow from the current timebase.</summary>
    public class TimebaseCurrentSettingsInfoViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public TimebaseCurrentSettingsInfoViewModel(CaptureSession session)
        {
            _session = session;
            _session.Timebase.Changed += OnChanged;
        }

        public EngineeringNumber SampleInterval => Engineering.Create(_session.Timebase.SampleInterval, "s");

        public EngineeringNumber SampleRate => Engineering.Create(_session.Timebase.SampleRate, "S/s");

        private void OnChanged(object sender, EventArgs e)
        {
            // The handler moves to the UI thread before notifying the view; the queued work checks
            // IsDisposed because Dispose may run before it executes.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(SampleInterval));
                RaisePropertyChanged(nameof(SampleRate));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
