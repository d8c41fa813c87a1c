using System;
using System.Globalization;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits
{
    /// <summary>
    /// One failure limit of a measurement: on/off and its value. While off the measurement has no
    /// such limit; the value is kept for when it is switched on again.
    /// </summary>
    public abstract class FailureLimitsViewModelBase : ViewModelBase
    {
        private double _value;
        private bool _valueChosen;

        protected FailureLimitsViewModelBase(ActiveMeasurement measurement)
        {
            Measurement = measurement ?? throw new ArgumentNullException(nameof(measurement));
            _value = Limit ?? DefaultValue();
            _valueChosen = Limit.HasValue;
            OnCmd = new RelayCommand(() => SetOn(true));
            OffCmd = new RelayCommand(() => SetOn(false));
            UpCmd = new RelayCommand(() => Step(1));
            DownCmd = new RelayCommand(() => Step(-1));
            Measurement.Updated += OnMeasurementUpdated;
        }

        public ActiveMeasurement Measurement { get; }

        public abstract string LabelResourceId { get; }

        public ICommand OnCmd { get; }

        public ICommand OffCmd { get; }

        public ICommand UpCmd { get; }

        public ICommand DownCmd { get; }

        public bool IsOn => Limit.HasValue;

        public bool IsOff => !Limit.HasValue;

        /// <summary>The value can be changed while the limit is on.</summary>
        public bool ThresholdAvailable => IsOn;

        public int ThresholdDecimalPlaces => 3;

        public int ThresholdSignificantFigures => 4;

        public string Unit => Measurement.Definition.UnitFor(VelbebexIoC.Default.IsRegistered<MeasurementsModel>() ? VelbebexIoC.Default.Resolve<MeasurementsModel>().UnitOf(Measurement.ChannelIndex) : "V") ?? string.Empty;

        public EngineeringNumber CurrentValue
        {
            get => new EngineeringNumber(_value, Unit);
            set
            {
                // Closing the calculator writes the shown value back (rounded to the shown figures); a value that shows as before changes nothing.
                string figures = "G" + ThresholdSignificantFigures;
                if (value != null && value.IsValid && value.Value.ToString(figures, CultureInfo.InvariantCulture) != _value.ToString(figures, CultureInfo.InvariantCulture))
                {
                    SetValue(value.Value);
                }
            }
        }

        /// <summary>Either side of zero, wide enough for any limit in the measurement's unit.</summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(new EngineeringNumber(-1e12, Unit), new EngineeringNumber(1e12, Unit));

        /// <summary>The measurement's limit (null while off).</summary>
        protected abstract double? Limit { get; set; }

        protected void SetValue(double value)
        {
            _value = value;
            _valueChosen = true;
            if (IsOn)
            {
                // The counts are of the limits as they are now.
                Limit = value;
                Measurement.ResetStatistics();
            }
            Invalidate();
        }

        private void SetOn(bool on)
        {
            // A limit switched on before any value was chosen starts at the measured value.
            if (on && !_valueChosen)
            {
                _value = DefaultValue();
            }
            Limit = on ? _value : (double?)null;
            Measurement.ResetStatistics();
            Invalidate();
        }

        /// <summary>Steps by a tenth of the value's decade (1, 1.1, 1.2 ...).</summary>
        private void Step(int direction)
        {
            double magnitude = _value == 0 ? 1 : Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(_value))));
            double step = magnitude / 10;
            SetValue((Math.Round(_value / step) + direction) * step);
        }

        private double DefaultValue()
        {
            double current = Measurement.Statistics.Value;
            return double.IsNaN(current) ? 0 : current;
        }

        private void OnMeasurementUpdated(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                RaisePropertyChanged(nameof(IsOn));
                RaisePropertyChanged(nameof(IsOff));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Measurement.Updated -= OnMeasurementUpdated;
            }
            base.Dispose(disposing);
        }
    }
}
