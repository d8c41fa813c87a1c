// Stand-in for the usage-statistics (analytics) web service: records events locally, sends nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.Interfaces.Analytics;

namespace Velbebex.Services.Analytics
{
    /// <summary>
    /// Stand-in for the usage-statistics (analytics) web service, which cannot be had here: nothing
    /// leaves the machine. While
    /// <see cref="IsEnabled"/> (the usage-statistics setting) is on, events are kept in memory
    /// (the last <see cref="Capacity"/>) and written to the trace log; while it is off nothing is
    /// recorded.
    /// </summary>
    public sealed class LocalAnalytics : IAnalytics
    {
        public const int Capacity = 1000;

        private readonly object _gate = new object();
        private readonly Queue<AnalyticsEvent> _events = new Queue<AnalyticsEvent>();

        public bool IsEnabled { get; set; }

        /// <summary>A copy of the recorded events, oldest first.</summary>
        public IReadOnlyList<AnalyticsEvent> Events
        {
            get
            {
                lock (_gate)
                {
                    return _events.ToArray();
                }
            }
        }

        public void PostEvent(string category, string action, string label = null, long? value = null)
        {
            Record(new AnalyticsEvent(category, action, label, value, null));
        }

        public void PostTimedEvent(string name, TimeSpan duration, string category)
        {
            Record(new AnalyticsEvent(category, name, null, null, duration));
        }

        public void PostScreenView(string screenName)
        {
            Record(new AnalyticsEvent("ScreenView", screenName, null, null, null));
        }

        private void Record(AnalyticsEvent analyticsEvent)
        {
            if (!IsEnabled)
            {
                return;
            }

            lock (_gate)
            {
                _events.Enqueue(analyticsEvent);
                while (_events.Count > Capacity)
                {
                    _events.Dequeue();
                }
            }

            ReactiveTracer.WriteLine(TraceLevel.Verbose, analyticsEvent.ToString(), "Analytics");
        }
    }
}
