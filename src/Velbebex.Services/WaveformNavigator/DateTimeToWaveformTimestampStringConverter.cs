using System;
using System.Globalization;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>Capture times as the waveform navigator shows them.</summary>
    public static class DateTimeToWaveformTimestampStringConverter
    {
        /// <summary>Time of day with milliseconds, e.g. 14:03:27.125.</summary>
        public static string ConvertToShortFormat(DateTime time)
        {
            return time.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>Date and time with milliseconds, e.g. 2026-12-14 14:03:27.125.</summary>
        public static string ConvertToLongFormat(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
