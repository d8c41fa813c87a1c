/*
 * Exposes playback commands over the session's stored buffers, plus the flags that decide which
 * buttons show. Each command forwards straight to the session's playback object. The view model
 * listens to playback state, buffer and engine running events, and re-raises its computed flags
 * when any of them fires.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Playback of the stored buffers: first, back, play, pause, last.</summary>
    public class CapturePlaybackViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public CapturePlaybackViewModel(CaptureSession session)
        {
            _session = session;
            Beginning = new RelayCommand(() => _session.Playback.First());
            End = new RelayCommand(() => _session.Playback.Last());
            Play = new RelayCommand(() => _session.Playback.Play());
            PlayBack = new RelayCommand(() => _session.Playback.PlayBack());
            Pause = new RelayCommand(() => _session.Playback.Pause());
            _session.Playback.StateChanged += OnChanged;
            _session.Buffers.Changed += OnChanged;
            _session.Engine.RunningChanged += OnChanged;
        }

        public ICommand Beginning { get; }

        public ICommand End { get; }

        public ICommand Play { get; }

        public ICommand PlayBack { get; }

        public ICommand Pause { get; }

        /// <summary>Play shows unless playing forward (then Pause shows in its place).</summary>
        public bool IsPlayButtonVisible => !_session.Playback.IsPlaying;

        /// <summary>
        /// Follows the same rule as Play: the back-play button is hidden while playing backwards.
        /// </summary>
        public bool IsPlayBackButtonVisible => !_session.Playback.IsPlayingBack;

        /// <summary>
        /// Playback needs a stopped engine and at least two buffers; for example, one buffer or a
        /// running engine makes it unavailable.
        /// </summary>
        public bool IsAvailable => !_session.Engine.IsRunning && _session.Buffers.Count > 1;

        public bool IsFeatureEnabled => true;

        private void OnChanged(object sender, EventArgs e)
        {
            // The raises are handed to UiThread.Run, and the disposed check inside drops any that
            // run after dispose.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(IsPlayButtonVisible));
                RaisePropertyChanged(nameof(IsPlayBackButtonVisible));
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the three handlers hooked in the constructor, so the session's events no
                // longer reference this instance.
                _session.Playback.StateChanged -= OnChanged;
                _session.Buffers.Changed -= OnChanged;
                _session.Engine.RunningChanged -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
