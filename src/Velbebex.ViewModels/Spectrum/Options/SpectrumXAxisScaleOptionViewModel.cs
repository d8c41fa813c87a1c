/*
 * Binds the X scale choice to the shared settings model as a plain string from
 * ScaleOptionsCollection; the decades option reads the same string to decide whether it is
 * enabled.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>The X axis scale: linear or logarithmic.</summary>
    public class SpectrumXAxisScaleOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumXAxisScaleOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
        }

        public ObservableCollection<string> ScaleOptionsCollection { get; } = new ObservableCollection<string> { "Linear", "Logarithmic" };

        public string CurrentScaleOption
        {
            get => Model.XScale;
            set
            {
                // Null and unchanged values are ignored, so Changed is raised only on a real
                // change.
                if (value == null || value == Model.XScale) return;
                Model.XScale = value;
                Model.RaiseChanged();
            }
        }
    }
}
