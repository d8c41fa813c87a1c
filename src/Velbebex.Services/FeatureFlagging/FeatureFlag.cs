using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Services.FeatureFlagging
{
    /// <summary>
    /// Feature flags: named switches and values set outside the program, read from the registered
    /// providers (the last registered wins). An unset flag reads as "" and as its default.
    /// </summary>
    public static class FeatureFlag
    {
        private static readonly object Gate = new object();
        private static readonly List<IFeatureFlagProvider> Providers = new List<IFeatureFlagProvider>();

        /// <summary>Adds the flags of the program's config file (appSettings of GarraRio.exe.config).</summary>
        public static void RegisterAppConfigFeaturesFlagProvider()
        {
            RegisterProvider(new AppConfigFeatureFlagProvider());
        }

        /// <summary>Adds a source; its values take precedence over earlier sources.</summary>
        public static void RegisterProvider(IFeatureFlagProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            lock (Gate)
            {
                Providers.Add(provider);
            }
        }

        /// <summary>The flag's text, or "" when no source sets it.</summary>
        public static string GetValue(string name)
        {
            IFeatureFlagProvider[] providers;
            lock (Gate)
            {
                providers = Providers.ToArray();
            }

            for (var i = providers.Length - 1; i >= 0; i--)
            {
                var value = providers[i].GetValue(name);
                if (value != null)
                {
                    return value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// True for "true", "yes", "on" or "1", false for "false", "no", "off" or "0" (any case);
        /// <paramref name="defaultValue"/> when unset or unreadable.
        /// </summary>
        public static bool IsEnabled(string name, bool defaultValue = false)
        {
            return ParseBool(GetValue(name), defaultValue);
        }

        internal static bool ParseBool(string value, bool defaultValue)
        {
            switch (value?.Trim().ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "on":
                case "1":
                    return true;
                case "false":
                case "no":
                case "off":
                case "0":
                    return false;
                default:
                    return defaultValue;
            }
        }
    }
}
