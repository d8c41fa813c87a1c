namespace Velbebex.MVVM.Properties
{
    /// <summary>Where the framework finds its files.</summary>
    public static class FrameworkSettings
    {
        /// <summary>The folder (under the program's resources folder) of the strings files.</summary>
        public const string StringsFolder = "strings";

        /// <summary>The culture whose strings file is the fallback.</summary>
        public const string FallbackCulture = Resources.Localizer.FallbackCultureName;
    }
}
