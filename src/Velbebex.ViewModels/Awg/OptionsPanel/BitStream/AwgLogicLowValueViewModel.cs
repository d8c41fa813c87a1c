/*
 * Sets the voltage used for a 0 bit, limited to plus and minus MaxVolts in 0.1 V steps. It works
 * exactly like the logic-high control but reads and writes LogicLow.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>Level of a 0 bit.</summary>
    public class AwgLogicLowValueViewModel : AwgValueViewModelBase
    {
        public AwgLogicLowValueViewModel(AwgEditorModel model) : base(model)
        {
        }

        public ICommand LogicLowUp => Next;

        public ICommand LogicLowDown => Previous;

        public override bool Available => true;

        protected override string Unit => "V";

        protected override double Min => -Model.MaxVolts;

        protected override double Max => Model.MaxVolts;

        protected override double StepSize => 0.1;

        protected override double Read() => Model.LogicLow;

        protected override void Write(double value)
        {
            // Storing the level first and then re-encoding the bit stream makes 0 bits in the
            // buffer take the new voltage immediately.
            Model.LogicLow = value; Model.SetBitStream(Model.BitStream, Model.BitStreamIsHex);
        }
    }
}
