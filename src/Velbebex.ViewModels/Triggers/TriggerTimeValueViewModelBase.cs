/*
 * Base for trigger times in seconds, ranging from 0 to 10 unless a subclass overrides the limits.
 * Its Step moves to the neighbouring value of the 1-2-5 sequence found by NextOneTwoFive instead
 * of adding a fixed step, then clamps the result to Minimum and Maximum.
 */
using System;
using Velbebex.GarraRio.Model.Triggers;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// Base of a trigger time (pulse width, delay, holdoff): seconds, stepped through the
    /// 1-2-5 sequence because the range spans many decades.
    /// </summary>
    public abstract class TriggerTimeValueViewModelBase : TriggerValueViewModelBase
    {
        private static readonly double[] Mantissas = { 1, 2, 5 };

        protected TriggerTimeValueViewModelBase(TriggerSettings settings) : base(settings)
        {
        }

        protected override string Unit => "s";

        protected override double Minimum => 0;

        protected override double Maximum => 10;

        protected override void Step(int direction)
        {
            // The search ignores the range, so the clamp is what keeps the result inside it:
            // stepping up from 10 with the default Maximum finds 20, which is clamped back to 10.
            RawValue = Math.Max(Minimum, Math.Min(Maximum, NextOneTwoFive(RawValue, direction)));
        }

        /// <summary>The next value of the 1-2-5 sequence above (direction 1) or below (-1) value.</summary>
        public static double NextOneTwoFive(double value, int direction)
        {
            const double smallest = 1e-9;
            // Zero, negative and tiny values have no usable logarithm, so stepping up from them
            // starts the sequence at 1e-9 and stepping down gives 0.
            if (value <= smallest)
            {
                return direction > 0 ? smallest : 0;
            }
            // Only the decade below, the value's own decade and the decade above are tried. For
            // example, 0.03 has decade -2, so the candidates run from 0.001 to 0.5, stepping up
            // gives 0.05 and stepping down gives 0.02.
            int decade = (int)Math.Floor(Math.Log10(value));
            double best = direction > 0 ? double.MaxValue : 0;
            for (int d = decade - 1; d <= decade + 1; d++)
            {
                foreach (double m in Mantissas)
                {
                    double candidate = m * Math.Pow(10, d);
                    // The 1e-9 relative margin stops a value already on the sequence, with tiny
                    // rounding error, from being returned as its own neighbour.
                    if (direction > 0 && candidate > value * (1 + 1e-9) && candidate < best)
                    {
                        best = candidate;
                    }
                    if (direction < 0 && candidate < value * (1 - 1e-9) && candidate > best)
                    {
                        best = candidate;
                    }
                }
            }
            return best;
        }
    }
}
