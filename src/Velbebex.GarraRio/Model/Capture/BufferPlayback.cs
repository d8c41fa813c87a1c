/*
 * Moves a BufferStore's selected index by hand or on a timer. Play and PlayBack go through Run,
 * which keeps one System.Threading.Timer calling Tick every Period. _direction (+1, -1 or 0) is
 * the state that Tick steps by and that IsPlaying and IsPlayingBack read. Pause disposes the timer
 * and clears the direction. First, Last and Run call Pause before changing anything, so at most
 * one timer runs.
 */
using System;
using System.Threading;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Plays the stored buffers: first, last, step, and play forward or backward one buffer per
    /// <see cref="Period"/> until the end of the store.
    /// </summary>
    public sealed class BufferPlayback : IDisposable
    {
        private readonly BufferStore _store;
        private Timer _timer;
        private int _direction;

        public BufferPlayback(BufferStore store)
        {
            _store = store;
        }

        public event EventHandler StateChanged;

        public TimeSpan Period { get; set; } = TimeSpan.FromMilliseconds(200);

        public bool IsPlaying => _direction > 0;

        public bool IsPlayingBack => _direction < 0;

        public void First() { Pause(); _store.SelectedIndex = 0; }

        public void Last() { Pause(); _store.SelectedIndex = _store.Count - 1; }

        public void Next() => _store.SelectedIndex = _store.SelectedIndex + 1;

        public void Previous() => _store.SelectedIndex = Math.Max(0, _store.SelectedIndex - 1);

        public void Play() => Run(1);

        public void PlayBack() => Run(-1);

        public void Pause()
        {
            _timer?.Dispose();
            _timer = null;
            // Pausing while already stopped raises no StateChanged.
            if (_direction == 0) return;
            _direction = 0;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>One step of playback; stops at either end. Public for tests.</summary>
        public void Tick()
        {
            int next = _store.SelectedIndex + _direction;
            // Example: at index Count-1 playing forward, next equals Count, so playback pauses and
            // the last buffer stays selected.
            if (_direction == 0 || next < 0 || next >= _store.Count)
            {
                Pause();
                return;
            }

            _store.SelectedIndex = next;
        }

        private void Run(int direction)
        {
            Pause();
            // With fewer than two buffers nothing starts, and the direction stays 0 after Pause.
            if (_store.Count < 2) return;
            _direction = direction;
            // Due time and period are both Period, so the first step comes one Period after
            // starting.
            _timer = new Timer(_ => Tick(), null, Period, Period);
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() => Pause();
    }
}
