/*
 * Offers the start-up choices listed by PreferencesModel and binds the current choice as a plain
 * string. Changed events naming StartUp refresh the binding, and Dispose detaches the handler.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>What loads at start: a new session, the last settings, or the last file.</summary>
    public class SettingsStartUpSettingsViewModel : ViewModelBase
    {
        private readonly PreferencesModel _preferences;

        public SettingsStartUpSettingsViewModel(PreferencesModel preferences)
        {
            // A null argument falls back to PreferencesModel.Instance.
            _preferences = preferences ?? PreferencesModel.Instance;
            _preferences.Changed += OnChanged;
        }

        /// <summary>
        /// The list is copied once at construction, so later changes to StartUpChoices are not seen
        /// here.
        /// </summary>
        public ObservableCollection<string> SettingChoices { get; } = new ObservableCollection<string>(PreferencesModel.StartUpChoices);

        public string CurrentSetting
        {
            get => _preferences.StartUp;
            // Any string is passed to the model unchanged, including one that is not in
            // SettingChoices.
            set => _preferences.StartUp = value;
        }

        private void OnChanged(string name)
        {
            if (name == nameof(PreferencesModel.StartUp)) RaisePropertyChanged(nameof(CurrentSetting));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _preferences.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
