/*
 * Binds the Y scale choice to the shared settings model as a string, the counterpart of the X
 * scale option but reading and writing YScale.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>The Y axis scale: linear or logarithmic.</summary>
    public class SpectrumYAxisScaleOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumYAxisScaleOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
        }

        public ObservableCollection<string> ScaleOptionsCollection { get; } = new ObservableCollection<string> { "Linear", "Logarithmic" };

        public string CurrentScaleOption
        {
            get => Model.YScale;
            set
            {
                // Null and unchanged values return early, so a view writing back the current value
                // does not raise Changed again.
                if (value == null || value == Model.YScale) return;
                Model.YScale = value;
                Model.RaiseChanged();
            }
        }
    }
}
