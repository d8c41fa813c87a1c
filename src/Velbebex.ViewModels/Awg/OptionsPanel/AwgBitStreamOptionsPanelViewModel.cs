/*
 * Groups the controls for bit-stream mode: binary text, hex text, and the voltages used for 1 and
 * 0 bits. Each child works on the shared model, and setting either level re-encodes the current
 * bit stream.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    /// <summary>Bit stream mode: binary or hex text and the logic levels.</summary>
    public class AwgBitStreamOptionsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// All four children are created once and hold the same model.
        /// </summary>
        public AwgBitStreamOptionsPanelViewModel(AwgEditorModel model)
        {
            AwgBinaryBitStream = new AwgBinaryBitStreamViewModel(model);
            AwgHexBitStream = new AwgHexBitStreamViewModel(model);
            AwgLogicHighValue = new AwgLogicHighValueViewModel(model);
            AwgLogicLowValue = new AwgLogicLowValueViewModel(model);
        }

        public AwgBinaryBitStreamViewModel AwgBinaryBitStream { get; }

        public AwgHexBitStreamViewModel AwgHexBitStream { get; }

        public AwgLogicHighValueViewModel AwgLogicHighValue { get; }

        public AwgLogicLowValueViewModel AwgLogicLowValue { get; }
    }
}
