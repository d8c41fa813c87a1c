using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>The bit stream typed as hex digits (each digit four bits, MSB first).</summary>
    public class AwgHexBitStreamViewModel : AwgBitStreamViewModelBase
    {
        public AwgHexBitStreamViewModel(AwgEditorModel model) : base(model, true)
        {
        }
    }
}
