/*
 * Passes the model's Redo as the action and its CanRedo as the base class's condition, exposed as
 * Redo.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Redo of the last undone change.</summary>
    public class AwgRedoViewModel : AwgCommandViewModelBase
    {
        public AwgRedoViewModel(AwgEditorModel model) : base(model, m => m.Redo(), m => m.CanRedo)
        {
        }

        public ICommand Redo => Command;
    }
}
