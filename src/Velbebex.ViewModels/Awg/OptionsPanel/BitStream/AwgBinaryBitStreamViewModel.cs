using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>The bit stream typed as ones and zeros.</summary>
    public class AwgBinaryBitStreamViewModel : AwgBitStreamViewModelBase
    {
        public AwgBinaryBitStreamViewModel(AwgEditorModel model) : base(model, false)
        {
        }
    }
}
