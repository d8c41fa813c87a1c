using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>
    /// How DeepMeasure splits its source into cycles: the threshold and hysteresis (from the
    /// threshold input base), and the 10/90 or 20/80 transitions for rise and fall times.
    /// </summary>
    public class CycleDecoderInputViewModel : AnalogDecoderInputViewModel
    {
        private readonly DeepMeasureModel _model;

        public CycleDecoderInputViewModel(DeepMeasureModel model) : base(model.Input)
        {
            _model = model;
        }

        public ObservableCollection<string> AvailableRiseFallThresholds { get; } = new ObservableCollection<string> { "10/90", "20/80" };

        public string SelectedRiseFallThreshold
        {
            get => _model.RiseFallThreshold;
            set
            {
                if (value == null || value == _model.RiseFallThreshold) return;
                _model.RiseFallThreshold = value;
                _model.RaiseChanged();
                RaisePropertyChanged();
            }
        }
    }
}
