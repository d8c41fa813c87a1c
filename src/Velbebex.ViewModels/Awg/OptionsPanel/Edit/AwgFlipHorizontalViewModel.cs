/*
 * Wraps the model's FlipHorizontal in a command for the edit panel, exposed under its own name for
 * binding.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>Reverses the waveform in time.</summary>
    public class AwgFlipHorizontalViewModel : AwgCommandViewModelBase
    {
        public AwgFlipHorizontalViewModel(AwgEditorModel model) : base(model, m => m.FlipHorizontal())
        {
        }

        public ICommand FlipHorizontal => Command;
    }
}
