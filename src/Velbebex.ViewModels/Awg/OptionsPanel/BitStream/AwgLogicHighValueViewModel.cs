/*
 * Sets the voltage used for a 1 bit, limited to plus and minus MaxVolts in 0.1 V steps. The value
 * base does the stepping and formatting; the level is always available, whatever the mode.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>Level of a 1 bit.</summary>
    public class AwgLogicHighValueViewModel : AwgValueViewModelBase
    {
        public AwgLogicHighValueViewModel(AwgEditorModel model) : base(model)
        {
        }

        public ICommand LogicHighUp => Next;

        public ICommand LogicHighDown => Previous;

        public override bool Available => true;

        protected override string Unit => "V";

        protected override double Min => -Model.MaxVolts;

        protected override double Max => Model.MaxVolts;

        protected override double StepSize => 0.1;

        protected override double Read() => Model.LogicHigh;

        protected override void Write(double value)
        {
            // After the level is stored, the current bit-stream text is re-encoded in its current
            // format, so the buffer uses the new level at once.
            Model.LogicHigh = value; Model.SetBitStream(Model.BitStream, Model.BitStreamIsHex);
        }
    }
}
