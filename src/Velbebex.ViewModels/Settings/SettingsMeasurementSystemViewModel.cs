using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The measurement system: Default, Metric or Imperial.</summary>
    public class SettingsMeasurementSystemViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;

        public SettingsMeasurementSystemViewModel(MeasurementsModel model)
        {
            _model = model;
            SelectDefaultCommand = new RelayCommand(() => Select("Default"));
            SelectMetricCommand = new RelayCommand(() => Select("Metric"));
            SelectImperialCommand = new RelayCommand(() => Select("Imperial"));
        }

        public bool DefaultModeSelected => _model.MeasurementSystem == "Default";
        public bool MetricModeSelected => _model.MeasurementSystem == "Metric";
        public bool ImperialModeSelected => _model.MeasurementSystem == "Imperial";

        public ICommand SelectDefaultCommand { get; }
        public ICommand SelectMetricCommand { get; }
        public ICommand SelectImperialCommand { get; }

        private void Select(string system)
        {
            _model.MeasurementSystem = system;
            RaisePropertyChanged(nameof(DefaultModeSelected));
            RaisePropertyChanged(nameof(MetricModeSelected));
            RaisePropertyChanged(nameof(ImperialModeSelected));
        }
    }
}
