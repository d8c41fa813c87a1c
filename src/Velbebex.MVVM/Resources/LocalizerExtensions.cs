using System;
using Velbebex.MVVM.IoC;

namespace Velbebex.MVVM.Resources
{
    /// <summary>Helpers around <see cref="Localizer"/>.</summary>
    public static class LocalizerExtensions
    {
        /// <summary>The localizer in <see cref="VelbebexIoC.Default"/>.</summary>
        public static Localizer Current => VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>
        /// The text of a key from <paramref name="localizer"/> (the current localizer when null); for
        /// callers that name this class: <c>LocalizerExtensions.GetString(localizer, key)</c>.
        /// </summary>
        public static string GetString(this Localizer localizer, string key) => (localizer ?? Current).GetString(key);

        /// <summary>The text of a key (see <see cref="Localizer.GetString(string)"/>).</summary>
        public static string Translate(this string key) => Current.GetString(key);

        /// <summary>The text of a key with its {0}-style placeholders filled.</summary>
        public static string Translate(this string key, params object[] args) => Current.GetString(key, args);
    }
}
