using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Subjects;

namespace Velbebex.Common.Types.Tracer
{
    /// <summary>
    /// The program's trace log. Lines at or above <see cref="Level"/> go to <see cref="TraceListener"/>
    /// (a log file once <see cref="OpenLogFile"/> has run) and to <see cref="Lines"/>, as
    /// "time [level] category: message".
    /// </summary>
    public static class ReactiveTracer
    {
        private static readonly object Gate = new object();
        private static readonly Subject<string> LineSubject = new Subject<string>();

        /// <summary>The lowest level written; Verbose lines are dropped by default.</summary>
        public static TraceLevel Level { get; set; } = TraceLevel.Info;

        /// <summary>Where lines are written; null until a log file is opened or a listener is set.</summary>
        public static TraceListener TraceListener { get; set; }

        /// <summary>Every written line, as it is written.</summary>
        public static IObservable<string> Lines => LineSubject;

        /// <summary>
        /// Opens (appending) the log file at <paramref name="path"/> as the listener, creating its
        /// folder. A failure leaves the listener as it was and returns false.
        /// </summary>
        public static bool OpenLogFile(string path)
        {
            try
            {
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                var writer = new StreamWriter(path, true) { AutoFlush = true };
                lock (Gate)
                {
                    TraceListener?.Close();
                    TraceListener = new TextWriterTraceListener(writer);
                }

                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        public static void WriteLine(TraceLevel level, string message)
        {
            WriteLine(level, message, null);
        }

        public static void WriteLine(TraceLevel level, string message, string category)
        {
            if (level == TraceLevel.Off || level > Level)
            {
                return;
            }

            var line = string.IsNullOrEmpty(category)
                ? $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}"
                : $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {category}: {message}";
            lock (Gate)
            {
                TraceListener?.WriteLine(line);
            }

            LineSubject.OnNext(line);
        }

        /// <summary>Writes an exception with its stack trace at Error level.</summary>
        public static void WriteException(Exception exception, string category = null)
        {
            if (exception != null)
            {
                WriteLine(TraceLevel.Error, exception.ToString(), category);
            }
        }
    }
}
