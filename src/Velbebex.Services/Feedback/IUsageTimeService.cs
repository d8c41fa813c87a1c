using System;

namespace Velbebex.Services.Feedback
{
    /// <summary>
    /// Measures how long the program has been in use this session, and reports it when the
    /// main window closes.
    /// </summary>
    public interface IUsageTimeService
    {
        /// <summary>How long the program has been running this session.</summary>
        TimeSpan UsageTime { get; }

        /// <summary>Reports the usage time of the session (called as the main window closes).</summary>
        void ShowMessage();
    }
}
