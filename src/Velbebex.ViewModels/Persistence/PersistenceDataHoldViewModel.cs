/*
 * Exposes the persistence data hold setting as an Off or On choice that reads and writes the
 * shared model, and any real change switches the preset to Custom.
 */
using Velbebex.GarraRio.Model.Maths;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>Data hold: with it on, traces never decay.</summary>
    public class PersistenceDataHoldViewModel : PersistenceChoiceViewModelBase
    {
        public PersistenceDataHoldViewModel(PersistenceModel model) : base(model, "Off", "On")
        {
        }

        public string CurrentDataHold
        {
            get => Model.DataHold;
            set
            {
                // A null value or an unchanged one returns early, so re-selecting the same item
                // neither switches the preset to Custom nor raises Changed.
                if (value == null || value == Model.DataHold) return;
                Model.DataHold = value;
                // The preset is set before RaiseChanged so that listeners see both updates
                // together.
                Model.Preset = "Custom";
                Model.RaiseChanged();
            }
        }
    }
}
