using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>
    /// One numeric setting of the selected demo channel's signal, bounded by <see cref="Range"/>
    /// and stepped 1-2-5 by <see cref="Previous"/> and <see cref="Next"/>.
    /// </summary>
    public abstract class DemoSignalsValueViewModelBase : ViewModelBase
    {
        private readonly DemoSignalTarget _target;

        internal DemoSignalsValueViewModelBase(DemoSignalTarget target)
        {
            _target = target;
            Previous = new RelayCommand(() => Step(-1));
            Next = new RelayCommand(() => Step(1));
            _target.Changed += OnChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(Engineering.Create(Min, Unit), Engineering.Create(Max, Unit));

        /// <summary>Shown when there is a demo device.</summary>
        public virtual bool Available => _target.Current != null;

        /// <summary>The value can be changed for the current wave type.</summary>
        public virtual bool IsCalculatorEnabled => _target.Current != null;

        protected DemoSignalSettings Settings => _target.Current;

        protected abstract string Unit { get; }

        protected abstract double Min { get; }

        protected abstract double Max { get; }

        protected abstract double Read(DemoSignalSettings settings);

        protected abstract void Write(DemoSignalSettings settings, double value);

        /// <summary>The value as shown; writing clamps it to the range.</summary>
        protected EngineeringNumber ValueNumber
        {
            get => Engineering.Create(Settings == null ? 0 : Read(Settings), Unit);
            set
            {
                if (value == null || Settings == null) return;
                Write(Settings, Math.Max(Min, Math.Min(Max, value.Value)));
            }
        }

        /// <summary>Steps to the next 1-2-5 magnitude (for negative values, of the magnitude, keeping the sign).</summary>
        protected virtual void Step(int steps)
        {
            if (Settings == null) return;
            double v = Read(Settings);
            double next;
            if (v == 0)
            {
                next = steps > 0 ? Math.Max(Min, TimebaseCalculator.Step125(Math.Max(1e-3, Math.Abs(Max) / 1000), 0)) : Min;
            }
            else
            {
                double magnitude = TimebaseCalculator.Step125(Math.Abs(v), v > 0 ? steps : -steps);
                next = Math.Sign(v) * magnitude;
            }

            Write(Settings, Math.Max(Min, Math.Min(Max, next)));
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (!IsDisposed) Invalidate();
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _target.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
