/*
 * Switches the graph's measurement indicators on and off through two commands that both write the
 * model's flag. The two read-only properties are opposites, so the view can bind each button's
 * state to one of them.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>Whether the graph shows the measurement indicators.</summary>
    public class MeasurementsIndicatorsEnabledViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;

        public MeasurementsIndicatorsEnabledViewModel(MeasurementsModel model)
        {
            _model = model;
            EnableIndicatorsCommand = new RelayCommand(() => Set(true));
            DisableIndicatorsCommand = new RelayCommand(() => Set(false));
        }

        public bool IndicatorsEnabled => _model.IndicatorsEnabled;
        public bool IndicatorsDisabled => !_model.IndicatorsEnabled;

        public string MeasurementIndicatorsKnowledgeBaseLink => "ContextHelp.MeasurementIndicators";

        public ICommand EnableIndicatorsCommand { get; }
        public ICommand DisableIndicatorsCommand { get; }

        /// <summary>
        /// The model is written without a change check. Both properties are raised because each
        /// reads the model's flag directly.
        /// </summary>
        private void Set(bool value)
        {
            _model.IndicatorsEnabled = value;
            RaisePropertyChanged(nameof(IndicatorsEnabled));
            RaisePropertyChanged(nameof(IndicatorsDisabled));
        }
    }
}
