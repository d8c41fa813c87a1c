using System;

namespace Velbebex.Interfaces.Analytics
{
    /// <summary>Receives usage events.</summary>
    public interface IAnalytics
    {
        /// <summary>True while usage statistics are collected (the user's setting).</summary>
        bool IsEnabled { get; set; }

        void PostEvent(string category, string action, string label = null, long? value = null);

        void PostTimedEvent(string name, TimeSpan duration, string category);

        void PostScreenView(string screenName);
    }
}
