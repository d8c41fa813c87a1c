using System.IO;
using Velbebex.Services.Themes;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// Missing icon art gives a blank placeholder at the size the name gives; theme colours are
    /// read from the theme file of the current theme.
    /// </summary>
    public class IconsAndThemeTests
    {
        [Fact]
        public void MissingIconGivesABlankPlaceholderAtTheNamedSize()
        {
            IconsImages.ImagesFolder = Path.Combine(Path.GetTempPath(), "garrario-no-icons");
            var image = IconsImages.Load("IconsImages.Some_Missing_Icon_104x64");

            Assert.Equal(104, image.Width);
            Assert.Equal(64, image.Height);
            Assert.All(image.GetPixelData(), b => Assert.Equal(0, b));
        }

        [Fact]
        public void ThemeColourIsReadFromTheThemeFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "garrario-themes-test");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Dark.txt"), "# test\nMainWindowBackgroundColor=#101010\n");
            ThemeHelpers.ThemesFolder = folder;
            ThemeHelpers.ClearCache();

            Assert.Equal("#101010", ThemeHelpers.ResolveResource("Dark/MainWindowBackgroundColor"));
            Assert.Null(ThemeHelpers.ResolveResource("Dark/NoSuchColour"));
        }
    }
}
