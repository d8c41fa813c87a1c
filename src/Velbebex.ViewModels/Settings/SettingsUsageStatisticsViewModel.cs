/*
 * Two always-enabled commands write true or false to the UsageStatistics preference. Enabled and
 * Disabled mirror that value for a pair of buttons. The commands raise nothing themselves, so the
 * buttons update only through the model's Changed event, which the constructor subscribes to and
 * Dispose removes.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>Share usage statistics or not; the choice gates the analytics stand-in and is kept.</summary>
    public class SettingsUsageStatisticsViewModel : ViewModelBase
    {
        private readonly PreferencesModel _preferences;

        public SettingsUsageStatisticsViewModel(PreferencesModel preferences)
        {
            // A null argument falls back to PreferencesModel.Instance.
            _preferences = preferences ?? PreferencesModel.Instance;
            On = new RelayCommand(() => _preferences.UsageStatistics = true);
            Off = new RelayCommand(() => _preferences.UsageStatistics = false);
            _preferences.Changed += OnChanged;
        }

        /// <summary>
        /// Disabled is always the negation of Enabled, because both read the same field.
        /// </summary>
        public bool Enabled => _preferences.UsageStatistics;

        public bool Disabled => !_preferences.UsageStatistics;

        public ICommand On { get; }

        public ICommand Off { get; }

        private void OnChanged(string name)
        {
            // Any other preference name is ignored, so neither boolean is raised.
            if (name != nameof(PreferencesModel.UsageStatistics)) return;
            RaisePropertyChanged(nameof(Enabled));
            RaisePropertyChanged(nameof(Disabled));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _preferences.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
