using System;
using System.Threading;
using System.Windows.Input;
using Velbebex.Common.Types.Keyboard;

namespace Velbebex.Services.RepeatInput
{
    /// <summary>
    /// Runs a command like a held key: once at <see cref="Start"/>, then, while still held after
    /// <see cref="InitialDelay"/>, every <see cref="RepeatInterval"/> until <see cref="Stop"/>. The
    /// repeats run on the synchronization context that called <see cref="Start"/> (the GTK main
    /// loop for a button), or on the timer thread when there is none.
    /// </summary>
    public sealed class RepeatInputService : IDisposable
    {
        public static readonly TimeSpan InitialDelay = TimeSpan.FromMilliseconds(400);
        public static readonly TimeSpan RepeatInterval = TimeSpan.FromMilliseconds(100);

        private readonly object _sync = new object();
        private readonly ICommand _command;
        private Timer _timer;
        private SynchronizationContext _context;
        private int _generation;
        private bool _disposed;

        public RepeatInputService(ICommand command)
        {
            _command = command ?? throw new ArgumentNullException(nameof(command));
        }

        /// <summary>The modifiers held at the last <see cref="Start"/>.</summary>
        public KeyboardModifiers Modifiers { get; private set; }

        /// <summary>Whether the input is held.</summary>
        public bool IsRunning
        {
            get { lock (_sync) return _timer != null; }
        }

        /// <summary>Runs the command now and starts repeating it.</summary>
        public void Start(KeyboardModifiers modifiers)
        {
            int generation;
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                StopTimer();
                Modifiers = modifiers;
                _context = SynchronizationContext.Current;
                generation = ++_generation;
                _timer = new Timer(_ => OnTick(generation), null, InitialDelay, RepeatInterval);
            }

            Execute();
        }

        /// <summary>Stops repeating.</summary>
        public void Stop()
        {
            lock (_sync)
            {
                _generation++;
                StopTimer();
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
                _generation++;
                StopTimer();
            }
        }

        private void OnTick(int generation)
        {
            SynchronizationContext context;
            lock (_sync)
            {
                if (generation != _generation)
                {
                    return;
                }

                context = _context;
            }

            if (context == null)
            {
                RunIfCurrent(generation);
            }
            else
            {
                context.Post(_ => RunIfCurrent(generation), null);
            }
        }

        private void RunIfCurrent(int generation)
        {
            lock (_sync)
            {
                if (generation != _generation)
                {
                    return;
                }
            }

            // A command that can no longer run (a value at its limit) ends the repeat.
            if (!Execute())
            {
                Stop();
            }
        }

        private bool Execute()
        {
            if (!_command.CanExecute(null))
            {
                return false;
            }

            _command.Execute(null);
            return true;
        }

        private void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
