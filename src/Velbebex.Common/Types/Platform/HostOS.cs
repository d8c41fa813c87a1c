using System;
using System.IO;

namespace Velbebex.Common.Types.Platform
{
    /// <summary>The operating system the program runs on.</summary>
    public static class HostOS
    {
        public enum HostEnvironment
        {
            Windows,
            Linux,
            MacOS,
            Unknown,
        }

        private static readonly Lazy<HostEnvironment> Detected = new Lazy<HostEnvironment>(Detect);

        /// <summary>Found once: Unix with /System/Library is macOS, other Unix is Linux.</summary>
        public static HostEnvironment HostOperatingSystem => Detected.Value;

        private static HostEnvironment Detect()
        {
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                case PlatformID.Win32Windows:
                case PlatformID.Win32S:
                case PlatformID.WinCE:
                    return HostEnvironment.Windows;
                case PlatformID.MacOSX:
                    return HostEnvironment.MacOS;
                case PlatformID.Unix:
                    return Directory.Exists("/System/Library") && Directory.Exists("/Applications") ? HostEnvironment.MacOS : HostEnvironment.Linux;
                default:
                    return HostEnvironment.Unknown;
            }
        }
    }
}
