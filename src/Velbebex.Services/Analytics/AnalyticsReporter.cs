using System;
using Velbebex.Interfaces.Analytics;

namespace Velbebex.Services.Analytics
{
    /// <summary>
    /// Static access to usage statistics for code that has no container at hand. Events go to
    /// <see cref="Analytics"/> (a <see cref="LocalAnalytics"/>, which records nothing while the
    /// usage-statistics setting is off).
    /// </summary>
    public static class AnalyticsReporter
    {
        private static IAnalytics _analytics = new LocalAnalytics();

        /// <summary>The receiver of events; setting null restores a fresh local one.</summary>
        public static IAnalytics Analytics
        {
            get => _analytics;
            set => _analytics = value ?? new LocalAnalytics();
        }

        /// <summary>The usage-statistics setting.</summary>
        public static bool UsageStatisticsEnabled
        {
            get => _analytics.IsEnabled;
            set => _analytics.IsEnabled = value;
        }

        public static void PostEvent(string category, string action, string label = null, long? value = null)
        {
            _analytics.PostEvent(category, action, label, value);
        }

        public static void PostTimedEvent(string name, TimeSpan duration, string category)
        {
            _analytics.PostTimedEvent(name, duration, category);
        }

        public static void PostScreenView(string screenName)
        {
            _analytics.PostScreenView(screenName);
        }
    }
}
