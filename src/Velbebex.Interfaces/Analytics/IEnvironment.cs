using Velbebex.Interfaces.Graphing.Graph;

namespace Velbebex.Interfaces.Analytics
{
    /// <summary>Facts about the machine and the window that usage statistics report; null where not known.</summary>
    public interface IEnvironment
    {
        string CharacterSet { get; }

        string FlashVersion { get; }

        string IpAddress { get; }

        bool? JavaEnabled { get; }

        /// <summary>Two-letter language code of the user interface, e.g. "en".</summary>
        string LanguageCode { get; }

        uint ScreenColorDepth { get; }

        uint ScreenHeight { get; }

        uint ScreenWidth { get; }

        uint ViewportHeight { get; }

        uint ViewportWidth { get; }

        /// <summary>The byte order of the toolkit's pixels.</summary>
        ColourFormat ColourFormat { get; }
    }
}
