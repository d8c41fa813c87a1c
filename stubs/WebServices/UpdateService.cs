// Stand-in for the maker's software-update web service, which cannot be had here: no network is used,
// and the newest version it knows is the installed one, so the program is always up to date.
using System.Reflection;

namespace Velbebex.Services.WebServices
{
    /// <summary>Stand-in for the software-update web service.</summary>
    public static class UpdateService
    {
        /// <summary>The version of the running program.</summary>
        public static string InstalledVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0";

        /// <summary>The newest version the service offers: here always the installed one.</summary>
        public static string LatestVersion() => InstalledVersion;
    }
}
