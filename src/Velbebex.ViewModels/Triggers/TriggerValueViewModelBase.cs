using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// Base of a trigger value edited with a calculator entry and plus/minus buttons: the value in
    /// base units, its range and unit, and the step commands.
    /// </summary>
    public abstract class TriggerValueViewModelBase : TriggerSettingsViewModelBase
    {
        protected TriggerValueViewModelBase(TriggerSettings settings) : base(settings)
        {
            DecreaseCommand = new RelayCommand(() => Step(-1));
            IncreaseCommand = new RelayCommand(() => Step(1));
        }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Minimum, Unit), new EngineeringNumber(Maximum, Unit));

        protected ICommand DecreaseCommand { get; }

        protected ICommand IncreaseCommand { get; }

        protected abstract double RawValue { get; set; }

        protected abstract double Minimum { get; }

        protected abstract double Maximum { get; }

        protected abstract string Unit { get; }

        /// <summary>The amount one press of a step button changes the value by.</summary>
        protected virtual double StepSize => (Maximum - Minimum) / 100.0;

        protected EngineeringNumber Value
        {
            get => new EngineeringNumber(RawValue, Unit);
            set
            {
                if (value != null && value.IsValid)
                {
                    RawValue = Math.Max(Minimum, Math.Min(Maximum, value.Value));
                }
            }
        }

        protected virtual void Step(int direction)
        {
            double step = StepSize;
            if (step <= 0)
            {
                return;
            }
            // Steps land on multiples of the step size, so repeated presses give round values.
            double next = (Math.Round(RawValue / step) + direction) * step;
            RawValue = Math.Max(Minimum, Math.Min(Maximum, next));
        }
    }
}
