using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.AmplitudeStrategy
{
    /// <summary>How the amplitude levels are found: by histogram (top and base) or by peaks (max and min).</summary>
    public class MeasurementAmplitudeStrategyViewModel : ViewModelBase
    {
        private string _selectedStrategy = "Histogram";

        public ObservableCollection<string> StrategyChoices { get; } = new ObservableCollection<string> { "Histogram", "Peak" };

        public string SelectedStrategy
        {
            get => _selectedStrategy;
            set
            {
                if (value != null) SetProperty(ref _selectedStrategy, value);
            }
        }
    }
}
