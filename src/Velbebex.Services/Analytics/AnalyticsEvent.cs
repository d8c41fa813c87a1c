/*
 * An immutable record of one usage event, stamped with the local time at construction.
 */
using System;

namespace Velbebex.Services.Analytics
{
    /// <summary>One recorded usage event.</summary>
    public sealed class AnalyticsEvent
    {
        public AnalyticsEvent(string category, string action, string label, long? value, TimeSpan? duration)
        {
            Time = DateTime.Now;
            Category = category;
            Action = action;
            Label = label;
            Value = value;
            Duration = duration;
        }

        public DateTime Time { get; }

        public string Category { get; }

        public string Action { get; }

        public string Label { get; }

        public long? Value { get; }

        public TimeSpan? Duration { get; }

        public override string ToString()
        {
            // Optional parts are left out when they are null. For example, category Scope, action
            // Start, value 3 and duration 1.5 s give "Scope/Start = 3 in 1500 ms", and a label
            // would appear quoted after the action.
            return $"{Category}/{Action}" + (Label != null ? $" '{Label}'" : string.Empty)
                + (Value.HasValue ? $" = {Value}" : string.Empty)
                + (Duration.HasValue ? $" in {Duration.Value.TotalMilliseconds:0} ms" : string.Empty);
        }
    }
}
