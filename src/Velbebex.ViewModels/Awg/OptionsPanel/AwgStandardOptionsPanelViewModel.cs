/*
 * Groups the standard-mode controls over one model: wave shape, number of cycles, minimum and
 * maximum level, and duty cycle. The panel only builds and exposes them; each child reads and
 * writes the model itself.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.Standard;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    /// <summary>Standard mode: shape, cycles, minimum, maximum and duty cycle.</summary>
    public class AwgStandardOptionsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Each child is created once and keeps the same model for the panel's lifetime.
        /// </summary>
        public AwgStandardOptionsPanelViewModel(AwgEditorModel model)
        {
            AwgWaveShapes = new AwgWaveShapesViewModel(model);
            AwgNumberOfCycles = new AwgNumberOfCyclesViewModel(model);
            AwgMinimumWaveValue = new AwgMinimumWaveValueViewModel(model);
            AwgMaximumWaveValue = new AwgMaximumWaveValueViewModel(model);
            AwgDutyCycle = new AwgDutyCycleViewModel(model);
        }

        public AwgWaveShapesViewModel AwgWaveShapes { get; }

        public AwgNumberOfCyclesViewModel AwgNumberOfCycles { get; }

        public AwgMinimumWaveValueViewModel AwgMinimumWaveValue { get; }

        public AwgMaximumWaveValueViewModel AwgMaximumWaveValue { get; }

        public AwgDutyCycleViewModel AwgDutyCycle { get; }
    }
}
