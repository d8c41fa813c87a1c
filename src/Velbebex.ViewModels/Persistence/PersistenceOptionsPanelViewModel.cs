/*
 * Builds the six persistence setting view models over one shared model and disposes them together.
 * Because they share that model, an edit made through one raises the model's Changed, and every
 * other child's handler picks it up and refreshes. Each child subscribes to Changed itself, so
 * disposing them here also detaches those handlers.
 */
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>The persistence options panel: its six settings.</summary>
    public class PersistenceOptionsPanelViewModel : ViewModelBase
    {
        public PersistenceOptionsPanelViewModel(PersistenceModel model)
        {
            // All six receive the same model instance, and that shared instance is what keeps them
            // in step with one another.
            PersistencePreset = new PersistencePresetViewModel(model);
            PersistenceDataHold = new PersistenceDataHoldViewModel(model);
            PersistenceDecayTicks = new PersistenceDecayTicksViewModel(model);
            PersistenceSaturation = new PersistenceSaturationViewModel(model);
            PersistenceDecayedIntensity = new PersistenceDecayedIntensityViewModel(model);
            PersistenceLineDrawing = new PersistenceLineDrawingViewModel(model);
        }

        public PersistencePresetViewModel PersistencePreset { get; }
        public PersistenceDataHoldViewModel PersistenceDataHold { get; }
        public PersistenceDecayTicksViewModel PersistenceDecayTicks { get; }
        public PersistenceSaturationViewModel PersistenceSaturation { get; }
        public PersistenceDecayedIntensityViewModel PersistenceDecayedIntensity { get; }
        public PersistenceLineDrawingViewModel PersistenceLineDrawing { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every child holds a subscription to the model, so every one of them must be
                // disposed.
                PersistencePreset.Dispose();
                PersistenceDataHold.Dispose();
                PersistenceDecayTicks.Dispose();
                PersistenceSaturation.Dispose();
                PersistenceDecayedIntensity.Dispose();
                PersistenceLineDrawing.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
