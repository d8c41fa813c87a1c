/*
 * Passes the model's Apply as the base class's action and exposes the resulting Command as Apply.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Apply: sends the waveform to the generator.</summary>
    public class AwgApplyViewModel : AwgCommandViewModelBase
    {
        public AwgApplyViewModel(AwgEditorModel model) : base(model, m => m.Apply())
        {
        }

        public ICommand Apply => Command;
    }
}
