/*
 * Binds the Y display mode to the shared settings model as one of three strings; writes raise the
 * model's Changed, which refreshes every option built on SpectrumOptionViewModelBase.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>How successive spectra combine: magnitude, average or peak hold.</summary>
    public class SpectrumYAxisDisplayModeOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumYAxisDisplayModeOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
        }

        public ObservableCollection<string> AvailableDisplayModeCollection { get; } = new ObservableCollection<string> { "Magnitude", "Average", "PeakHold" };

        public string CurrentDisplayMode
        {
            get => Model.YDisplayMode;
            set
            {
                // Null and repeated values are ignored, so Changed fires only when the mode
                // actually differs.
                if (value == null || value == Model.YDisplayMode) return;
                Model.YDisplayMode = value;
                Model.RaiseChanged();
            }
        }
    }
}
