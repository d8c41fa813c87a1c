/*
 * Groups the spectrum bins settings: the window function list, the bin count option and a settings
 * summary, all built over one shared settings model, which is the only link between them.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;

namespace Velbebex.ViewModels.Spectrum
{
    /// <summary>The bins tab of the spectrum options: window function, number of bins and the resulting figures.</summary>
    public class SpectrumBinsConfigViewModel : ViewModelBase
    {
        public SpectrumBinsConfigViewModel(SpectrumSettingsModel model)
        {
            // Each child is created once here and exposed through get-only properties for binding.
            SpectrumWindowFunctionViewModel = new SpectrumWindowFunctionOptionViewModel(model);
            SpectrumBinsNumberViewModel = new SpectrumBinsNumberOptionViewModel(model);
            SpectrumCurrentSettingsInfoViewModel = new SpectrumCurrentSettingsInfoViewModel(model);
        }

        public SpectrumWindowFunctionOptionViewModel SpectrumWindowFunctionViewModel { get; }
        public SpectrumBinsNumberOptionViewModel SpectrumBinsNumberViewModel { get; }
        public SpectrumCurrentSettingsInfoViewModel SpectrumCurrentSettingsInfoViewModel { get; }
    }
}
