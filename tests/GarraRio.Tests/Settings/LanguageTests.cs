/*
 * Checks the language setting over the fixture's two-language localizer. A label localized before
 * the switch must take the German text, and an unknown key must come back unchanged.
 */
using System;
using System.IO;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.ViewModels.Settings;
using Xunit;

namespace GarraRio.Tests.Settings
{
    [Collection("Gtk")]
    public class LanguageTests : IDisposable
    {
        /// <summary>
        /// A unique temp file for each instance, removed on dispose.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "GarraRioLanguage_" + Guid.NewGuid().ToString("N") + ".txt");

        public void Dispose()
        {
            if (File.Exists(_file)) File.Delete(_file);
        }

        [Fact]
        public void SwitchingLanguageReappliesTheLabelsAndAMissingKeyShowsTheKey()
        {
            GtkFixture.Init();
            var localizer = GtkFixture.TwoLanguageLocalizer();
            var language = new SettingsLanguageViewModel(new PreferencesModel(_file), localizer);
            var label = new Gtk.Label();
            localizer.Localize(label, "Test.Samples");

            language.CurrentLanguage = "de";

            Assert.Contains("de", language.LanguageList);
            Assert.StartsWith("Abtastwerte", label.Text);
            Assert.Equal("Test.NoSuchKey", localizer.GetString("Test.NoSuchKey"));
            // Switching back to English leaves the shared localizer as other tests expect it.
            language.CurrentLanguage = "en";
        }
    }
}
