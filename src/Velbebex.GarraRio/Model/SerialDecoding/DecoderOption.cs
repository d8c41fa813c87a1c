/*
 * Holds one named decoder setting with fixed kind, limits, choices and presets and a changeable
 * value. It raises Changed only when the value really changes, whether set directly or through
 * NumberValue.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>One decoder option (baud rate, data bits, parity, …): its kind, value, limits and choices.</summary>
    public sealed class DecoderOption
    {
        private object _value;

        public DecoderOption(string name, DecoderOptionKind kind, object value, double min = 0, double max = 0, IReadOnlyList<string> choices = null, IReadOnlyList<double> presets = null)
        {
            Name = name;
            Kind = kind;
            _value = value;
            Min = min;
            Max = max;
            Choices = choices ?? new string[0];
            Presets = presets ?? new double[0];
        }

        public event EventHandler Changed;

        public string Name { get; }

        public DecoderOptionKind Kind { get; }

        public double Min { get; }

        public double Max { get; }

        public IReadOnlyList<string> Choices { get; }

        public IReadOnlyList<double> Presets { get; }

        public object Value
        {
            get => _value;
            set
            {
                // object.Equals on boxed values also compares their types, so storing 8.0 where 8
                // was held counts as a change.
                if (Equals(_value, value)) return;
                _value = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public double NumberValue
        {
            get => Convert.ToDouble(_value, System.Globalization.CultureInfo.InvariantCulture);
            // Clamps to Min..Max, then stores a double for Float options and a rounded int for the
            // rest: with limits 5..9, 9.6 becomes 9 and 4.4 becomes 5.
            set => Value = Kind == DecoderOptionKind.Float ? (object)Math.Max(Min, Math.Min(Max, value)) : (object)(int)Math.Round(Math.Max(Min, Math.Min(Max, value)));
        }
    }
}
