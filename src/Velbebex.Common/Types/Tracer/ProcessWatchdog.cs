using System;
using System.Diagnostics;
using System.Threading;

namespace Velbebex.Common.Types.Tracer
{
    /// <summary>
    /// Notices when the GTK main loop stops responding. Once started, a GLib timeout on the main
    /// loop stamps a heartbeat every second and a background timer checks it; a heartbeat older than
    /// <see cref="HangThreshold"/> writes one warning to the trace log (and a line when it recovers).
    /// Nothing is checked until the main loop has run once.
    /// </summary>
    public static class ProcessWatchdog
    {
        private static readonly object Gate = new object();
        private static Timer _checkTimer;
        private static long _lastHeartbeatTicks;
        private static bool _hangReported;

        /// <summary>How long the main loop may stay silent before a hang is logged.</summary>
        public static TimeSpan HangThreshold { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>True once <see cref="StartWatchdog"/> has run.</summary>
        public static bool IsRunning => _checkTimer != null;

        /// <summary>Starts watching; later calls do nothing.</summary>
        public static void StartWatchdog()
        {
            lock (Gate)
            {
                if (_checkTimer != null)
                {
                    return;
                }

                try
                {
                    GLib.Timeout.Add(1000, () =>
                    {
                        Interlocked.Exchange(ref _lastHeartbeatTicks, DateTime.UtcNow.Ticks);
                        return true;
                    });
                }
                catch (Exception e) when (e is DllNotFoundException || e is TypeInitializationException || e is EntryPointNotFoundException)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Warning, "Watchdog not started: " + e.Message, "Watchdog");
                    return;
                }

                _checkTimer = new Timer(_ => Check(), null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
            }
        }

        private static void Check()
        {
            var last = Interlocked.Read(ref _lastHeartbeatTicks);
            if (last == 0)
            {
                return;
            }

            var silence = DateTime.UtcNow - new DateTime(last, DateTimeKind.Utc);
            if (silence > HangThreshold && !_hangReported)
            {
                _hangReported = true;
                ReactiveTracer.WriteLine(TraceLevel.Warning, $"Main loop not responding for {silence.TotalSeconds:0} s", "Watchdog");
            }
            else if (silence <= HangThreshold && _hangReported)
            {
                _hangReported = false;
                ReactiveTracer.WriteLine(TraceLevel.Info, "Main loop responding again", "Watchdog");
            }
        }
    }
}
