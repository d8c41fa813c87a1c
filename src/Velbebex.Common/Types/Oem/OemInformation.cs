using System.Reflection;

namespace Velbebex.Common.Types.Oem
{
    /// <summary>The program's name, its maker and its version, as logged at start and shown in titles.</summary>
    public static class OemInformation
    {
        /// <summary>The program's name.</summary>
        public const string ApplicationName = "GarraRio";

        /// <summary>The maker's name.</summary>
        public const string CompanyName = "Velbebex";

        /// <summary>The version of the running program ("0.0.0.0" when there is no entry assembly).</summary>
        public static string ApplicationVersion =>
            (Assembly.GetEntryAssembly() ?? typeof(OemInformation).Assembly).GetName().Version?.ToString() ?? "0.0.0.0";

        /// <summary>"GarraRio 1.2.3.4 (Velbebex)".</summary>
        public static string Description => $"{ApplicationName} {ApplicationVersion} ({CompanyName})";
    }
}
