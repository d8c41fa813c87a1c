/*
 * Provides the shared behaviour of a logging limit that can be switched on and off and stepped up
 * or down. The value is kept as TNumeric, and the subclass converts it to double for clamping,
 * stepping and display. Every change to the on/off state or the value ends in Apply, which pushes
 * the current state to the model, so the model always holds the latest setting.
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
    /// A logging limit that can be switched on and off, with its value (<typeparamref name="TNumeric"/>)
    /// shown as an engineering number.
    /// </summary>
    public abstract class MeasurementLoggingLimitViewModelBase<TNumeric> : ViewModelBase
        where TNumeric : struct, IComparable<TNumeric>
    {
        private bool _isEnabled;
        private TNumeric _value;

        protected MeasurementLoggingLimitViewModelBase(TNumeric initial)
        {
            _value = initial;
            ToggleCommand = new RelayCommand(() => { IsEnabled = !IsEnabled; });
            // Steps go through double and back, so each subclass's rounding applies. SetValue then
            // clamps, so stepping down at the minimum stays at the minimum.
            IncreaseLimitCommand = new RelayCommand(() => SetValue(FromDouble(ToDouble(_value) + StepSize)));
            DecreaseLimitCommand = new RelayCommand(() => SetValue(FromDouble(ToDouble(_value) - StepSize)));
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Apply runs only when the flag actually changes, as reported by SetProperty.
                if (SetProperty(ref _isEnabled, value)) Apply();
            }
        }

        public TNumeric Value => _value;

        public EngineeringNumber Limit
        {
            get => new EngineeringNumber(ToDouble(_value), Unit);
            set { if (value != null) SetValue(FromDouble(value.Value)); }
        }

        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(MinimumValue, Unit), new EngineeringNumber(MaximumValue, Unit));

        public ICommand ToggleCommand { get; }
        public ICommand IncreaseLimitCommand { get; }
        public ICommand DecreaseLimitCommand { get; }

        protected abstract string Unit { get; }
        protected abstract double MinimumValue { get; }
        protected abstract double MaximumValue { get; }
        protected abstract double StepSize { get; }
        protected abstract double ToDouble(TNumeric value);
        protected abstract TNumeric FromDouble(double value);

        /// <summary>Writes the limit (or no limit when off) to the model.</summary>
        protected abstract void Apply();

        private void SetValue(TNumeric value)
        {
            // Clamps in double space to MinimumValue..MaximumValue, so with a range of
            // 1..1,000,000 a request of 0 becomes 1. Apply runs even when the limit is off; in
            // that case it writes the no-limit value.
            double v = Math.Max(MinimumValue, Math.Min(MaximumValue, ToDouble(value)));
            _value = FromDouble(v);
            RaisePropertyChanged(nameof(Limit));
            RaisePropertyChanged(nameof(Value));
            Apply();
        }
    }
}
