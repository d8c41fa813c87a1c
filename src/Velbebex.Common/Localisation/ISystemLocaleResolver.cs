namespace Velbebex.Common.Localisation
{
    /// <summary>The user's preferred locales, most preferred first (e.g. "en-GB").</summary>
    public interface ISystemLocaleResolver
    {
        string[] Locales { get; }
    }
}
