/*
 * Wraps the model's FlipVertical in a command for the edit panel, exposed under its own name for
 * binding.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>Mirrors the waveform about its mid level.</summary>
    public class AwgFlipVerticalViewModel : AwgCommandViewModelBase
    {
        public AwgFlipVerticalViewModel(AwgEditorModel model) : base(model, m => m.FlipVertical())
        {
        }

        public ICommand FlipVertical => Command;
    }
}
