using Velbebex.Helpers.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Services.Localization
{
    /// <summary>
    /// The text of a localisation key in the current language, for code that has no widget to
    /// localise; a missing key (or no <see cref="Localizer"/>) gives the key itself.
    /// </summary>
    public static class LocalizedText
    {
        public static string Get(string key) => IoCHelpers.ResolveOrDefault<Localizer>()?.GetString(key) ?? key;

        public static string Get(string key, params object[] args) =>
            IoCHelpers.ResolveOrDefault<Localizer>()?.GetString(key, args) ?? key;
    }
}
