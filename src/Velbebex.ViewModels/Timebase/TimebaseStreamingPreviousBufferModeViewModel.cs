/*
 * Exposes the timebase's streaming previous-buffer flag as a pair of commands and a pair of
 * opposite booleans for two toggle buttons. Both booleans are refreshed, along with IsAvailable,
 * whenever the timebase raises Changed.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>Streaming option: keep the previous buffer on screen until the new one is full (On/Off).</summary>
    public class TimebaseStreamingPreviousBufferModeViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public TimebaseStreamingPreviousBufferModeViewModel(CaptureSession session)
        {
            _session = session;
            // The commands only write the model and raise nothing themselves, so the buttons
            // update only through the timebase's Changed event.
            Enable = new RelayCommand(() => _session.Timebase.PreviousBufferMode = true);
            Disable = new RelayCommand(() => _session.Timebase.PreviousBufferMode = false);
            _session.Timebase.Changed += OnChanged;
        }

        public bool IsEnabled => _session.Timebase.PreviousBufferMode;

        /// <summary>
        /// IsDisabled is always the negation of IsEnabled, so exactly one of the pair is true.
        /// </summary>
        public bool IsDisabled => !_session.Timebase.PreviousBufferMode;

        public bool IsAvailable => _session.Timebase.IsAvailable;

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(IsDisabled));
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
