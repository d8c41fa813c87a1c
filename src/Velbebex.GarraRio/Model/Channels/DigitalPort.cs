/*
 * Bindable settings for a digital port. It holds a fixed list of pins taken at construction and an
 * enabled flag. The logic threshold is kept on a 0.1 V grid within ±5 V. Hysteresis is picked by
 * index from paired name and volt tables, and the display size is limited to DisplaySizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// A digital port of eight pins with its logic threshold, hysteresis and display size.
    /// </summary>
    public class DigitalPort : ViewModelBase
    {
        public const double ThresholdLimit = 5.0;
        public const double ThresholdStep = 0.1;
        public static readonly string[] HysteresisChoices = { "Low", "Normal", "High", "VeryHigh" };

        /// <summary>The hysteresis of each choice, in volts.</summary>
        public static readonly double[] HysteresisSteps = { 0.05, 0.1, 0.2, 0.4 };
        public static readonly string[] DisplaySizes = { "Small", "Medium", "Large" };

        private double _threshold = 1.5;
        private int _hysteresisIndex = 1;
        private string _displaySize = "Medium";
        private bool _enabled = true;

        public DigitalPort(int index, IEnumerable<DigitalPin> pins)
        {
            Index = index;
            // ToList copies the pins, so later changes to the source sequence do not reach Pins.
            Pins = pins.ToList().AsReadOnly();
        }

        public int Index { get; }

        public string Name => "Port" + Index;

        public IReadOnlyList<DigitalPin> Pins { get; }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>Logic threshold in volts, ±5 V in steps of 0.1 V.</summary>
        public double Threshold
        {
            get => _threshold;
            set
            {
                // Clamps to ±5 V, then rounds to the nearest 0.1 V step: 7.26 gives 5 and 1.26
                // gives 1.3. The second Round trims floating error such as 1.3000000000000003.
                var v = Math.Round(Math.Max(-ThresholdLimit, Math.Min(ThresholdLimit, value)) / ThresholdStep) * ThresholdStep;
                SetProperty(ref _threshold, Math.Round(v, 3));
            }
        }

        /// <summary>
        /// Only the sign of direction counts, so any positive value moves up exactly one step.
        /// </summary>
        public void StepThreshold(int direction) => Threshold = _threshold + Math.Sign(direction) * ThresholdStep;

        public string Hysteresis => HysteresisChoices[_hysteresisIndex];

        public double HysteresisVolts => HysteresisSteps[_hysteresisIndex];

        public void StepHysteresis(int direction)
        {
            // The index is clamped to the table ends; at an end nothing changes and no
            // notification is raised.
            var i = Math.Max(0, Math.Min(HysteresisChoices.Length - 1, _hysteresisIndex + Math.Sign(direction)));
            if (i == _hysteresisIndex) return;
            _hysteresisIndex = i;
            RaisePropertiesChanged(nameof(Hysteresis), nameof(HysteresisVolts));
        }

        public string DisplaySize
        {
            get => _displaySize;
            set
            {
                if (DisplaySizes.Contains(value)) SetProperty(ref _displaySize, value);
            }
        }
    }
}
