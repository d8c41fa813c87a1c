/*
 * Base for one numeric generator setting shown in a calculator entry. Subclasses supply the unit,
 * Min, Max, Read and Write. The base turns these into the shown value, the allowed range and the
 * Previous and Next step commands. Every read goes back to the settings, and every settings change
 * calls Invalidate, so the entry follows changes made anywhere.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>
    /// One numeric generator setting shown in a calculator entry: the value, its range, and
    /// Previous/Next that step it 1-2-5 (or by one for counts), once per command.
    /// </summary>
    public abstract class SignalGeneratorValueViewModelBase : ViewModelBase
    {
        protected SignalGeneratorValueViewModelBase(SignalGeneratorSettings settings)
        {
            Settings = settings;
            Previous = new RelayCommand(() => Step(-1));
            Next = new RelayCommand(() => Step(1));
            Settings.Changed += OnChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        /// <summary>
        /// Rebuilt on each read, so limits that come from the settings follow the current device.
        /// </summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Min, Unit), new EngineeringNumber(Max, Unit));

        public virtual bool Available => Settings.Present;

        public virtual bool IsCalculatorEnabled => Settings.Present;

        protected SignalGeneratorSettings Settings { get; }

        protected abstract string Unit { get; }

        protected abstract double Min { get; }

        protected abstract double Max { get; }

        protected abstract double Read();

        protected abstract void Write(double value);

        /// <summary>The value as shown; writing outside the range is refused.</summary>
        protected EngineeringNumber ValueNumber
        {
            get => new EngineeringNumber(Read(), Unit);
            set
            {
                // Null or invalid input is ignored and nothing is written.
                if (value == null || !value.IsValid) return;
                double v = value.Value;
                // A value out of range by more than a relative 1e-6 is refused rather than
                // clamped; one just outside is clamped. With Min -5 and Max 5, for example,
                // 5.000004 is written as 5, while 5.1 is ignored. When Min is 0, there is no
                // tolerance below it.
                if (v < Min - Math.Abs(Min) * 1e-6 || v > Max + Math.Abs(Max) * 1e-6) return;
                Write(Math.Max(Min, Math.Min(Max, v)));
            }
        }

        /// <summary>Steps the value to the neighbouring 1-2-5 magnitude, kept in range.</summary>
        protected virtual void Step(int steps)
        {
            double v = Read();
            double next;
            if (v == 0)
            {
                // From zero, Next starts at a seed of a thousandth of the maximum magnitude but at
                // least 1e-3, passed with zero steps, then raised to Min if needed. For example,
                // Max 5 gives a seed of 0.005. Previous goes straight to Min.
                next = steps > 0 ? Math.Max(Min, TimebaseCalculator.Step125(Math.Max(1e-3, Math.Abs(Max) / 1000), 0)) : Min;
            }
            else
            {
                // The sign is kept apart, and the step direction is reversed for negative values,
                // so the magnitude moves the other way when the value is below zero.
                next = Math.Sign(v) * TimebaseCalculator.Step125(Math.Abs(v), v > 0 ? steps : -steps);
            }

            // The stepped result is always clamped into Min..Max before it is written.
            Write(Math.Max(Min, Math.Min(Max, next)));
        }

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
