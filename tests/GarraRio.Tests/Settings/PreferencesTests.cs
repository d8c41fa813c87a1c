/*
 * Checks that settings view models write through to the preferences file. Each test builds its
 * model over one temp file and reads it back with a new PreferencesModel, so a value counts only
 * if it was saved, not merely held in memory. The theme test points the theme helpers at the
 * shipped themes folder and clears their cache around the switch. It restores both in a finally
 * block.
 */
using System;
using System.IO;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Settings;
using Xunit;

namespace GarraRio.Tests.Settings
{
    public class PreferencesTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "GarraRioPreferences_" + Guid.NewGuid().ToString("N") + ".txt");

        public void Dispose()
        {
            if (File.Exists(_file)) File.Delete(_file);
        }

        [Fact]
        public void AChangedLineThicknessPersistsAcrossAReload()
        {
            var preferences = new PreferencesModel(_file);
            var viewModel = new SettingsLineThicknessViewModel(preferences);

            viewModel.IncreaseThickness.Execute(null);
            viewModel.IncreaseThickness.Execute(null);

            // A second model over the same file reads only what the first one wrote.
            var reloaded = new PreferencesModel(_file);
            Assert.Equal(3, reloaded.TraceLineThickness);
        }

        [Fact]
        public void TheThemeSwitchChangesAThemedColour()
        {
            var folder = ThemeHelpers.ThemesFolder;
            ThemeHelpers.ThemesFolder = ShippedThemes();
            // Clearing the cache stops colours loaded from the previous folder from being reused.
            ThemeHelpers.ClearCache();
            try
            {
                var theme = new SettingsThemeViewModel(new PreferencesModel(_file)) { CurrentTheme = "Light" };
                var light = ThemeArgs.Border.ToResourcedHTMLColour();

                theme.CurrentTheme = "Dark";

                Assert.Equal(ThemeSetting.Dark, Theme.Instance.EffectiveTheme);
                // Only the red component of the border colour is compared between the Light and
                // Dark themes.
                Assert.NotEqual(light.R, ThemeArgs.Border.ToResourcedHTMLColour().R);
                // The theme lives in the shared Theme.Instance, so it is set back for the other
                // tests.
                theme.CurrentTheme = "Default";
            }
            finally
            {
                ThemeHelpers.ThemesFolder = folder;
                ThemeHelpers.ClearCache();
            }
        }

        [Fact]
        public void UsageStatisticsOffIsKeptWithThePreferences()
        {
            var usage = new SettingsUsageStatisticsViewModel(new PreferencesModel(_file));

            usage.Off.Execute(null);

            Assert.True(usage.Disabled);
            // The setting is read from a fresh model, so it must have reached the file.
            Assert.False(new PreferencesModel(_file).UsageStatistics);
        }

        /// <summary>The themes folder the program ships, found above the test's folder.</summary>
        private static string ShippedThemes()
        {
            // Walks up from the test's base directory and takes the first resources/themes folder
            // that contains Dark.txt. If none is found, the current themes folder is kept.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var themes = Path.Combine(dir.FullName, "resources", "themes");
                if (File.Exists(Path.Combine(themes, "Dark.txt"))) return themes;
            }

            return ThemeHelpers.ThemesFolder;
        }
    }
}
