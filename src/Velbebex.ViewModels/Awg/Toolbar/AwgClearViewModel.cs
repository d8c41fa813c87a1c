/*
 * Passes the model's Clear as the base class's action and exposes the resulting Command as Clear.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Clear: sets every sample to zero (undoable).</summary>
    public class AwgClearViewModel : AwgCommandViewModelBase
    {
        public AwgClearViewModel(AwgEditorModel model) : base(model, m => m.Clear())
        {
        }

        public ICommand Clear => Command;
    }
}
