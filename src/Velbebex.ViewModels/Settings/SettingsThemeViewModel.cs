/*
 * Lists the ThemeSetting names and binds the current one as a string. The setter parses a name and
 * stores it in PreferencesModel, and a Changed event for Theme raises CurrentTheme again. Dispose
 * detaches the handler.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The theme (Default, Light or Dark); a choice re-themes the program at once and is kept.</summary>
    public class SettingsThemeViewModel : ViewModelBase
    {
        private readonly PreferencesModel _preferences;

        public SettingsThemeViewModel(PreferencesModel preferences)
        {
            _preferences = preferences ?? PreferencesModel.Instance;
            _preferences.Changed += OnChanged;
        }

        /// <summary>
        /// The list is built from the enum names, so each enum member appears as one choice.
        /// </summary>
        public ObservableCollection<string> Themes { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(ThemeSetting)));

        public string CurrentTheme
        {
            get => _preferences.Theme.ToString();
            set
            {
                // A name that doesn't parse is ignored, and the theme stays as it was.
                if (Enum.TryParse(value, out ThemeSetting theme)) _preferences.Theme = theme;
            }
        }

        private void OnChanged(string name)
        {
            // Only changes to Theme are passed on; other preference names are ignored.
            if (name == nameof(PreferencesModel.Theme)) RaisePropertyChanged(nameof(CurrentTheme));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _preferences.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
