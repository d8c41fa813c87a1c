using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The languages the program ships strings for; choosing one switches the localizer (which
    /// re-applies every Localize binding) and is kept.
    /// </summary>
    public class SettingsLanguageViewModel : ViewModelBase
    {
        private readonly PreferencesModel _preferences;
        private readonly Localizer _localizer;

        public SettingsLanguageViewModel(PreferencesModel preferences, Localizer localizer)
        {
            _preferences = preferences ?? PreferencesModel.Instance;
            _localizer = localizer;
            LanguageList = _localizer != null
                ? _localizer.AvailableCultures.Select(c => c.Name).ToList()
                : new List<string> { Localizer.FallbackCultureName };
            if (!LanguageList.Contains(CurrentLanguage)) _preferences.Language = LanguageList.FirstOrDefault();
        }

        /// <summary>The language codes, e.g. "en".</summary>
        public IReadOnlyList<string> LanguageList { get; }

        public string CurrentLanguage
        {
            get => _preferences.Language;
            set
            {
                if (string.IsNullOrEmpty(value) || value == _preferences.Language) return;
                _preferences.Language = value;
                _localizer?.SetCulture(value);
                RaisePropertyChanged();
            }
        }

        /// <summary>The localizer registered with the container, or null.</summary>
        public static Localizer DefaultLocalizer =>
            VelbebexIoC.Default.IsRegistered<Localizer>() ? VelbebexIoC.Default.Resolve<Localizer>() : null;
    }
}
