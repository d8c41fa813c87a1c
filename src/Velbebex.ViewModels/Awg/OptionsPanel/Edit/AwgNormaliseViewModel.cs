/*
 * Hands the base class a delegate that calls the editor model's Normalise, and shows the resulting
 * command to views as Normalise.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>Stretches the waveform to the full -1..1 V range.</summary>
    public class AwgNormaliseViewModel : AwgCommandViewModelBase
    {
        public AwgNormaliseViewModel(AwgEditorModel model) : base(model, m => m.Normalise())
        {
        }

        /// <summary>
        /// Same command object as Command, under the name views bind to.
        /// </summary>
        public ICommand Normalise => Command;
    }
}
