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

        /// <summary>"x64" or "x86", the bitness of the running process.</summary>
        public static string ProcessArchitecture => Environment.Is64BitProcess ? "x64" : "x86";

        /// <summary>The operating system's version text, e.g. "Unix 6.1.0.0" or "Microsoft Windows NT 10.0...".</summary>
        public static string GetOSVersionString() =>
            HostOperatingSystem == HostEnvironment.Windows ? "Windows " + Environment.OSVersion.VersionString : Environment.OSVersion.VersionString;

        /// <summary>
        /// The Linux distribution's name as /etc/os-release gives it (PRETTY_NAME, e.g. "Debian GNU/Linux 12
        /// (bookworm)"); empty on other systems or when the file cannot be read.
        /// </summary>
        public static string GetLinuxDistroString()
        {
            if (HostOperatingSystem != HostEnvironment.Linux)
            {
                return string.Empty;
            }

            try
            {
                const string file = "/etc/os-release";
                if (!System.IO.File.Exists(file))
                {
                    return string.Empty;
                }

                string name = string.Empty;
                foreach (var line in System.IO.File.ReadAllLines(file))
                {
                    var eq = line.IndexOf('=');
                    if (eq <= 0)
                    {
                        continue;
                    }

                    var key = line.Substring(0, eq);
                    var value = line.Substring(eq + 1).Trim().Trim('"');
                    if (key == "PRETTY_NAME")
                    {
                        return value;
                    }

                    if (key == "NAME")
                    {
                        name = value;
                    }
                }

                return name;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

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
