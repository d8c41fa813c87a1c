/*
 * Holds the settings tab's single child, the indicators on/off control, created once from the
 * model and exposed read-only for binding.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>The settings tab of the measurements panel.</summary>
    public class MeasurementsGlobalSettingsViewModel : ViewModelBase
    {
        public MeasurementsGlobalSettingsViewModel(MeasurementsModel model)
        {
            IndicatorsEnabledViewModel = new MeasurementsIndicatorsEnabledViewModel(model);
        }

        public MeasurementsIndicatorsEnabledViewModel IndicatorsEnabledViewModel { get; }
    }
}
