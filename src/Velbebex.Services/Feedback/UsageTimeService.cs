using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;

namespace Velbebex.Services.Feedback
{
    /// <summary>
    /// Usage time from the moment the service is created (at start-up); reported to the log,
    /// with the <see cref="Message"/> shown, once per session when the main window closes.
    /// </summary>
    public sealed class UsageTimeService : IUsageTimeService
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private bool _reported;

        public TimeSpan UsageTime => _stopwatch.Elapsed;

        /// <summary>What is shown when the main window closes (the feedback prompt); null for nothing.</summary>
        public Action Message { get; set; }

        public void ShowMessage()
        {
            if (_reported)
            {
                return;
            }

            _reported = true;
            ReactiveTracer.WriteLine(TraceLevel.Info, $"Usage time this session: {UsageTime:hh\\:mm\\:ss}", "Application");
            Message?.Invoke();
        }
    }
}
