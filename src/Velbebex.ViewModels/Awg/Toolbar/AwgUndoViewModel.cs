/*
 * Passes the model's Undo as the action and its CanUndo as the condition, exposed as Undo.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Undo of the last change.</summary>
    public class AwgUndoViewModel : AwgCommandViewModelBase
    {
        public AwgUndoViewModel(AwgEditorModel model) : base(model, m => m.Undo(), m => m.CanUndo)
        {
        }

        public ICommand Undo => Command;
    }
}
