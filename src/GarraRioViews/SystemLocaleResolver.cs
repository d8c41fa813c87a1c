/*
 * Returns one locale, the installed UI culture's name, in a new array on each read.
 */
using Velbebex.Common.Localisation;
using System.Globalization;

namespace GarraRioViews
{
    internal sealed class SystemLocaleResolver : ISystemLocaleResolver
    {
        public string[] Locales => new string[]
        {
            CultureInfo.InstalledUICulture.ToString()
        };
    }
}
