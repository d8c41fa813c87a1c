using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// One numeric AWG editor value in a calculator entry, with its range and step commands
    /// (Previous/Next, also named Down/Up by some views).
    /// </summary>
    public abstract class AwgValueViewModelBase : ViewModelBase
    {
        protected AwgValueViewModelBase(AwgEditorModel model)
        {
            Model = model;
            Previous = new RelayCommand(() => Write(Math.Max(Min, Math.Min(Max, Read() - StepSize))));
            Next = new RelayCommand(() => Write(Math.Max(Min, Math.Min(Max, Read() + StepSize))));
            Model.Changed += OnChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Min, Unit), new EngineeringNumber(Max, Unit));

        /// <summary>Whether the value applies in the current mode.</summary>
        public virtual bool Available => true;

        public bool IsAvailable => Available;

        /// <summary>The value as an engineering number; writes outside the range are refused.</summary>
        public EngineeringNumber CurrentValue
        {
            get => new EngineeringNumber(Read(), Unit);
            set
            {
                if (value == null || !value.IsValid || value.Value < Min || value.Value > Max) return;
                Write(value.Value);
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        protected AwgEditorModel Model { get; }

        protected abstract string Unit { get; }

        protected abstract double Min { get; }

        protected abstract double Max { get; }

        protected abstract double StepSize { get; }

        protected abstract double Read();

        protected abstract void Write(double value);

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
