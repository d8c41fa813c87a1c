/*
 * Groups the five axis options of the spectrum settings and hands each the same settings model. A
 * change made through one option, such as switching the X scale to logarithmic, reaches the others
 * only through that model's Changed event.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;

namespace Velbebex.ViewModels.Spectrum
{
    /// <summary>The axes tab of the spectrum options: Y display mode, Y scale, logarithmic unit, X scale, decades.</summary>
    public class SpectrumAxisConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// The decades option's IsEnabled follows the string written by the X scale option, and it
        /// is refreshed when that write raises the model's Changed.
        /// </summary>
        public SpectrumAxisConfigViewModel(SpectrumSettingsModel model)
        {
            SpectrumYAxisDisplayModeOptionVm = new SpectrumYAxisDisplayModeOptionViewModel(model);
            SpectrumYAxisScaleOptionVm = new SpectrumYAxisScaleOptionViewModel(model);
            SpectrumLogarithmicUnitOptionVm = new SpectrumLogarithmicUnitOptionViewModel(model);
            SpectrumXAxisScaleOptionVm = new SpectrumXAxisScaleOptionViewModel(model);
            SpectrumNumberOfDecadesOptionVm = new SpectrumNumberOfDecadesOptionViewModel(model);
        }

        public SpectrumYAxisDisplayModeOptionViewModel SpectrumYAxisDisplayModeOptionVm { get; }
        public SpectrumYAxisScaleOptionViewModel SpectrumYAxisScaleOptionVm { get; }
        public SpectrumLogarithmicUnitOptionViewModel SpectrumLogarithmicUnitOptionVm { get; }
        public SpectrumXAxisScaleOptionViewModel SpectrumXAxisScaleOptionVm { get; }
        public SpectrumNumberOfDecadesOptionViewModel SpectrumNumberOfDecadesOptionVm { get; }
    }
}
