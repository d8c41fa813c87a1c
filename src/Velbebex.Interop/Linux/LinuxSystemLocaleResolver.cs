/*
 * Locales gathers candidate POSIX locale strings in priority order, maps each through
 * ToCultureName, drops nulls and duplicates, and falls back to the installed UI culture or "en-GB"
 * when none is left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velbebex.Interop.Linux
{
    /// <summary>
    /// The user's locales from the POSIX environment: LANGUAGE (a colon-separated list), then
    /// LC_ALL, LC_MESSAGES and LANG; "en_GB.UTF-8" becomes "en-GB". Falls back to the installed UI
    /// culture.
    /// </summary>
    public sealed class LinuxSystemLocaleResolver : Velbebex.Common.Localisation.ISystemLocaleResolver
    {
        public string[] Locales
        {
            get
            {
                var names = new List<string>();
                var language = Environment.GetEnvironmentVariable("LANGUAGE");
                if (!string.IsNullOrEmpty(language))
                {
                    // Split keeps empty entries, so "de::fr" yields "", which ToCultureName turns
                    // into null.
                    names.AddRange(language.Split(':'));
                }

                // Unset variables add null here; ToCultureName maps them to null and the Where
                // filter drops them.
                names.Add(Environment.GetEnvironmentVariable("LC_ALL"));
                names.Add(Environment.GetEnvironmentVariable("LC_MESSAGES"));
                names.Add(Environment.GetEnvironmentVariable("LANG"));
                // Distinct keeps the first occurrence, so LANGUAGE entries stay ahead; LANGUAGE
                // "de_DE" with LANG "de_DE.UTF-8" gives just "de-DE".
                var locales = names.Select(ToCultureName).Where(n => n != null).Distinct().ToList();
                if (locales.Count == 0)
                {
                    // The invariant culture has an empty Name, hence the "en-GB" fallback.
                    locales.Add(CultureInfo.InstalledUICulture.Name.Length > 0 ? CultureInfo.InstalledUICulture.Name : "en-GB");
                }

                return locales.ToArray();
            }
        }

        /// <summary>"en_GB.UTF-8@euro" gives "en-GB"; "C", "POSIX" and empty give null.</summary>
        public static string ToCultureName(string posixLocale)
        {
            if (string.IsNullOrWhiteSpace(posixLocale))
            {
                return null;
            }

            var name = posixLocale.Trim();
            // Cuts at the first '.' or '@': "sr_RS@latin" gives "sr-RS", while ".UTF-8" gives an
            // empty name and then null.
            var cut = name.IndexOfAny(new[] { '.', '@' });
            if (cut >= 0)
            {
                name = name.Substring(0, cut);
            }

            if (name.Length == 0 || name == "C" || name == "POSIX")
            {
                return null;
            }

            return name.Replace('_', '-');
        }
    }
}
