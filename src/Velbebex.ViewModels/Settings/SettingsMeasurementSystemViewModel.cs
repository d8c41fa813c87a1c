/*
 * Three commands each write one fixed system name, and three booleans compare the model's current
 * name with those strings to drive radio-style buttons. Select writes the name to both
 * MeasurementsModel and the preferences, then raises all three booleans. Nothing subscribes to the
 * model, so the booleans are refreshed only through Select.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The measurement system: Default, Metric or Imperial; kept with the preferences.</summary>
    public class SettingsMeasurementSystemViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;
        private readonly PreferencesModel _preferences;

        /// <summary>
        /// A null preferences falls back to the shared instance, while the measurements model is
        /// used as given.
        /// </summary>
        public SettingsMeasurementSystemViewModel(MeasurementsModel model, PreferencesModel preferences = null)
        {
            _model = model;
            _preferences = preferences ?? PreferencesModel.Instance;
            SelectDefaultCommand = new RelayCommand(() => Select("Default"));
            SelectMetricCommand = new RelayCommand(() => Select("Metric"));
            SelectImperialCommand = new RelayCommand(() => Select("Imperial"));
        }

        /// <summary>
        /// Any name other than the three makes all three booleans false.
        /// </summary>
        public bool DefaultModeSelected => _model.MeasurementSystem == "Default";
        public bool MetricModeSelected => _model.MeasurementSystem == "Metric";
        public bool ImperialModeSelected => _model.MeasurementSystem == "Imperial";

        public ICommand SelectDefaultCommand { get; }
        public ICommand SelectMetricCommand { get; }
        public ICommand SelectImperialCommand { get; }

        private void Select(string system)
        {
            // The measurements model is written before the preferences. All three flags are then
            // raised because one choice clears the other two.
            _model.MeasurementSystem = system;
            _preferences.MeasurementSystem = system;
            RaisePropertyChanged(nameof(DefaultModeSelected));
            RaisePropertyChanged(nameof(MetricModeSelected));
            RaisePropertyChanged(nameof(ImperialModeSelected));
        }
    }
}
