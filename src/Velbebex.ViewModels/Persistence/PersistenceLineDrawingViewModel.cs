/*
 * Exposes the persistence line drawing setting as a choice between Lines and Points, read from and
 * written to the shared model.
 */
using Velbebex.GarraRio.Model.Maths;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>Whether persistence draws points or joins them with lines.</summary>
    public class PersistenceLineDrawingViewModel : PersistenceChoiceViewModelBase
    {
        public PersistenceLineDrawingViewModel(PersistenceModel model) : base(model, "Lines", "Points")
        {
        }

        public string CurrentLine
        {
            get => Model.LineDrawing;
            set
            {
                // Null and unchanged values are ignored. Unlike data hold, a change here leaves
                // the preset as it is and only raises Changed.
                if (value == null || value == Model.LineDrawing) return;
                Model.LineDrawing = value;
                Model.RaiseChanged();
            }
        }
    }
}
