using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>Offset added to every sample (the change from the last value is applied).</summary>
    public class AwgOffsetViewModel : AwgValueViewModelBase
    {
        private double _offset;

        public AwgOffsetViewModel(AwgEditorModel model) : base(model)
        {
        }

        public ICommand OffsetUp => Next;

        public ICommand OffsetDown => Previous;

        public override bool Available => true;

        protected override string Unit => "V";

        protected override double Min => -Model.MaxVolts;

        protected override double Max => Model.MaxVolts;

        protected override double StepSize => 0.1;

        protected override double Read() => _offset;

        protected override void Write(double value)
        {
            Model.AddOffset(value - _offset); _offset = value;
        }
    }
}
