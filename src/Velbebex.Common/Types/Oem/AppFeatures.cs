using System;
using System.Collections.Generic;
using Velbebex.Services.FeatureFlagging;

namespace Velbebex.Common.Types.Oem
{
    /// <summary>
    /// The features this build of the program supports, used where no feature flag is set. A
    /// feature flag "AppFeature.&lt;name&gt;" in the config file overrides the built-in value.
    /// </summary>
    public static class AppFeatures
    {
        /// <summary>Warn before an action discards captured data that has not been saved.</summary>
        public const string DataWillBeLostWarningFeatureName = "DataWillBeLostWarning";

        private static readonly Dictionary<string, bool> BuiltIn = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase)
        {
            { DataWillBeLostWarningFeatureName, true },
            { "ExpandedVehicleDetailsEnabled", false },
        };

        /// <summary>Whether the feature is supported; <paramref name="defaultValue"/> for an unknown feature.</summary>
        public static bool FeatureSupported(string featureName, bool defaultValue)
        {
            if (string.IsNullOrEmpty(featureName))
            {
                return defaultValue;
            }

            var fallback = BuiltIn.TryGetValue(featureName, out var builtIn) ? builtIn : defaultValue;
            return FeatureFlag.IsEnabled("AppFeature." + featureName, fallback);
        }
    }
}
