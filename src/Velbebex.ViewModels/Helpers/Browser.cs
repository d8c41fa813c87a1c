using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Velbebex.ViewModels.Helpers
{
    /// <summary>Opens a link in the user's browser (xdg-open on Linux).</summary>
    public static class Browser
    {
        /// <summary>The help pages.</summary>
        public const string HelpUrl = "https://www.velbebex.com/garrario/help";

        /// <summary>The licences of the program and the parts it uses.</summary>
        public const string LicenceUrl = "https://www.velbebex.com/garrario/licences";

        /// <summary>Starts the browser on the link; returns false when it could not be started.</summary>
        public static bool Open(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            try
            {
                var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                using (Process.Start(new ProcessStartInfo(windows ? url : "xdg-open", windows ? string.Empty : "\"" + url + "\"")
                {
                    UseShellExecute = windows,
                }))
                {
                }

                return true;
            }
            catch (Exception e) when (e is Win32Exception || e is InvalidOperationException || e is System.IO.FileNotFoundException)
            {
                Trace.WriteLine("Browser not started for " + url + ": " + e.Message);
                return false;
            }
        }
    }
}
