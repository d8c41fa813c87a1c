using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>
    /// Offset added to every sample (the change from the last value is applied); back to 0 V once
    /// the buffer changes otherwise (undo, drawing, ...).
    /// </summary>
    public class AwgOffsetViewModel : AwgValueViewModelBase
    {
        private double _offset;
        private IReadOnlyList<double> _offsetSamples;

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

        protected override double Read() => ReferenceEquals(Model.Samples, _offsetSamples) ? _offset : 0;

        protected override void Write(double value)
        {
            Model.AddOffset(value - Read()); _offset = value;
            _offsetSamples = Model.Samples;
            Invalidate();
        }
    }
}
