using Velbebex.GarraRio.Model.Maths;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>The persistence preset; choosing one applies its settings.</summary>
    public class PersistencePresetViewModel : PersistenceChoiceViewModelBase
    {
        public PersistencePresetViewModel(PersistenceModel model)
            : base(model, "DigitalColour", "AnalogIntensity", "Fast", "Slow", "Custom")
        {
        }

        public string CurrentPreset
        {
            get => Model.Preset;
            set
            {
                if (value == null || value == Model.Preset) return;
                Model.ApplyPreset(value);
            }
        }
    }
}
