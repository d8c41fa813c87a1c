/*
 * Holds the single draw-mode control, which chooses between free-hand and line drawing on the
 * shared model.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.Draw;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    /// <summary>Draw mode: free-hand or line.</summary>
    public class AwgDrawOptionsPanelViewModel : ViewModelBase
    {
        public AwgDrawOptionsPanelViewModel(AwgEditorModel model)
        {
            AwgDrawTypeViewModel = new AwgDrawTypeViewModel(model);
        }

        public AwgDrawTypeViewModel AwgDrawTypeViewModel { get; }
    }
}
