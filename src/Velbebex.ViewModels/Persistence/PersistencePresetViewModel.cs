using Velbebex.GarraRio.Model.Maths;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>
    /// The persistence preset: Off, or a preset that switches persistence on and applies its
    /// settings (Custom keeps the settings as they are).
    /// </summary>
    public class PersistencePresetViewModel : PersistenceChoiceViewModelBase
    {
        public const string Off = "Off";

        public PersistencePresetViewModel(PersistenceModel model)
            : base(model, Off, "DigitalColour", "AnalogIntensity", "Fast", "Slow", "Custom")
        {
        }

        public string CurrentPreset
        {
            get => Model.Enabled ? Model.Preset : Off;
            set
            {
                if (value == null || value == CurrentPreset) return;
                bool wasEnabled = Model.Enabled;
                Model.Enabled = value != Off;
                if (Model.Enabled && !wasEnabled)
                {
                    // A fresh image: traces accumulate from the next capture.
                    Model.Clear(1, 1);
                }

                if (Model.Enabled && value != Model.Preset)
                {
                    Model.ApplyPreset(value);
                }
                else
                {
                    Model.RaiseChanged();
                }
            }
        }
    }
}
