using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>
    /// Scale of the waveform in percent (the ratio to the last value is applied); back to 100 %
    /// once the buffer changes otherwise (undo, drawing, ...).
    /// </summary>
    public class AwgScaleViewModel : AwgValueViewModelBase
    {
        private double _scale = 100;
        private IReadOnlyList<double> _scaled;

        public AwgScaleViewModel(AwgEditorModel model) : base(model)
        {
        }

        public ICommand ScaleUp => Next;

        public ICommand ScaleDown => Previous;

        public override bool Available => true;

        protected override string Unit => "%";

        protected override double Min => 1;

        protected override double Max => 1000;

        protected override double StepSize => 10;

        protected override double Read() => ReferenceEquals(Model.Samples, _scaled) ? _scale : 100;

        protected override void Write(double value)
        {
            Model.Scale(value / Read()); _scale = value;
            _scaled = Model.Samples;
            Invalidate();
        }
    }
}
