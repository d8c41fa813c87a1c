/*
 * Holds a numeric setting whose value lives in a model reached only through the get and set
 * delegates, so every read goes back to the model. The step commands, the CurrentValue setter and
 * direct calls all go through Set. Set clamps to [Min, Max] before writing, then notifies, and
 * subclasses react through OnValueChanged.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Base of the numeric settings with a value, a range and plus/minus steps: the value is read
    /// from and written to a model through the given delegates, clamped to the range.
    /// </summary>
    public abstract class SteppedValueViewModelBase : ViewModelBase
    {
        private readonly Func<double> _get;
        private readonly Action<double> _set;
        private bool _isAvailable = true;
        private bool _isEnabled = true;

        protected SteppedValueViewModelBase(string unit, double min, double max, double step, Func<double> get, Action<double> set)
        {
            Unit = unit ?? string.Empty;
            Min = min;
            Max = max;
            Step = step;
            _get = get;
            _set = set;
            // Each step reads the model fresh, so steps follow outside changes: with Min 0, Max
            // 10, Step 1 and a value of 9.5, stepping up gives 10.5, which is clamped to 10.
            StepUpCommand = new RelayCommand(() => Set(Get() + Step));
            StepDownCommand = new RelayCommand(() => Set(Get() - Step));
        }

        protected string Unit { get; set; }
        protected double Min { get; set; }
        protected double Max { get; set; }
        protected double Step { get; set; }

        protected ICommand StepUpCommand { get; }
        protected ICommand StepDownCommand { get; }

        public EngineeringNumber CurrentValue
        {
            get => new EngineeringNumber(Get(), Unit);
            set
            {
                // A null assignment is ignored and leaves the model as it is.
                if (value != null) Set(value.Value);
            }
        }

        /// <summary>
        /// Built anew on every read from the current Min, Max and Unit.
        /// </summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(Min, Unit), new EngineeringNumber(Max, Unit));

        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetProperty(ref _isAvailable, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>The model's value.</summary>
        public double Get() => _get();

        /// <summary>Clamps and writes the value, then raises CurrentValue.</summary>
        public void Set(double value)
        {
            // NaN is dropped before clamping, while infinities are clamped to Min or Max.
            if (double.IsNaN(value)) return;
            // If Min exceeds Max, this always yields Min.
            value = Math.Max(Min, Math.Min(Max, value));
            _set(value);
            RaisePropertyChanged(nameof(CurrentValue));
            OnValueChanged(value);
        }

        protected virtual void OnValueChanged(double value)
        {
        }
    }
}
