/*
 * An expression tree for computed channels. Each node evaluates to an array of exactly length
 * samples, recursing into its children and combining the results element by element. LengthOf
 * gives the length that every source can supply. RangeGuess and UnitGuess walk the same tree with
 * callbacks that give each channel's range and unit, so a result can get an axis and a label
 * without evaluating any samples. Division by zero and function arguments outside a function's
 * domain yield NaN rather than throwing, and an empty unit string stands for a dimensionless value
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// A parsed formula. Evaluate computes the result sample by sample from the channel buffers
    /// (index = channel index) and the sample interval; integral and derivative work over time.
    /// </summary>
    public abstract class FormulaNode
    {
        public abstract double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length);

        /// <summary>Channel indices used by the formula.</summary>
        public abstract IEnumerable<int> Sources { get; }

        /// <summary>
        /// Best guess of the result's range from the ranges of the sources (interval arithmetic).
        /// </summary>
        public abstract (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange);

        /// <summary>Best guess of the unit from the sources' units.</summary>
        public abstract string UnitGuess(Func<int, string> channelUnit);

        public static int LengthOf(IReadOnlyList<double[]> channels, IEnumerable<int> sources)
        {
            // Indices out of range and null channels are ignored. With no usable source the length
            // is 0, so a formula of constants only evaluates to an empty array at this length.
            var lengths = sources.Where(i => i >= 0 && i < channels.Count && channels[i] != null).Select(i => channels[i].Length).ToList();
            return lengths.Count == 0 ? 0 : lengths.Min();
        }

        public sealed class Constant : FormulaNode
        {
            public Constant(double value) { Value = value; }
            public double Value { get; }
            public override IEnumerable<int> Sources => Enumerable.Empty<int>();

            public override double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length) =>
                Enumerable.Repeat(Value, length).ToArray();

            public override (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange) => (Value, Value);
            /// <summary>
            /// An empty unit makes the constant dimensionless, so Binary's unit rules take the
            /// other operand's unit.
            /// </summary>
            public override string UnitGuess(Func<int, string> channelUnit) => "";
        }

        public sealed class Channel : FormulaNode
        {
            public Channel(int index) { Index = index; }
            public int Index { get; }
            public override IEnumerable<int> Sources => new[] { Index };

            public override double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length)
            {
                var result = new double[length];
                // A missing channel gives all zeros, and a channel shorter than length is padded
                // with zeros.
                if (Index < channels.Count && channels[Index] != null)
                    Array.Copy(channels[Index], result, Math.Min(length, channels[Index].Length));
                return result;
            }

            public override (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange) => channelRange(Index);
            public override string UnitGuess(Func<int, string> channelUnit) => channelUnit(Index);
        }

        public sealed class Negate : FormulaNode
        {
            public Negate(FormulaNode operand) { Operand = operand; }
            public FormulaNode Operand { get; }
            public override IEnumerable<int> Sources => Operand.Sources;

            public override double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length) =>
                Operand.Evaluate(channels, sampleInterval, length).Select(v => -v).ToArray();

            public override (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange)
            {
                var r = Operand.RangeGuess(channelRange);
                // Negation swaps and negates the ends: (-2, 5) becomes (-5, 2).
                return (-r.Max, -r.Min);
            }

            public override string UnitGuess(Func<int, string> channelUnit) => Operand.UnitGuess(channelUnit);
        }

        public sealed class Binary : FormulaNode
        {
            public Binary(char op, FormulaNode left, FormulaNode right) { Op = op; Left = left; Right = right; }
            public char Op { get; }
            public FormulaNode Left { get; }
            public FormulaNode Right { get; }
            /// <summary>
            /// Distinct lists a channel used twice only once.
            /// </summary>
            public override IEnumerable<int> Sources => Left.Sources.Concat(Right.Sources).Distinct();

            public override double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length)
            {
                var a = Left.Evaluate(channels, sampleInterval, length);
                var b = Right.Evaluate(channels, sampleInterval, length);
                var r = new double[length];
                // Both operand arrays hold exactly length values, because every Evaluate returns
                // that many.
                for (int i = 0; i < length; i++) r[i] = Apply(Op, a[i], b[i]);
                return r;
            }

            private static double Apply(char op, double a, double b)
            {
                switch (op)
                {
                    case '+': return a + b;
                    case '-': return a - b;
                    case '*': return a * b;
                    case '/': return b == 0 ? double.NaN : a / b;
                    // Any operator other than +, -, * and / is treated as a power.
                    default: return Math.Pow(a, b);
                }
            }

            public override (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange)
            {
                var a = Left.RangeGuess(channelRange);
                var b = Right.RangeGuess(channelRange);
                // A divisor range that includes zero makes the quotient unbounded, so no range is
                // guessed.
                if (Op == '/' && b.Min <= 0 && b.Max >= 0) return (double.NaN, double.NaN);
                // Interval arithmetic by corners: (1, 2) times (-3, 4) gives corners -3, 4, -6 and
                // 8, hence (-6, 8). Corners that are NaN, such as a negative base to a fractional
                // power, are dropped.
                var corners = new[] { Apply(Op, a.Min, b.Min), Apply(Op, a.Min, b.Max), Apply(Op, a.Max, b.Min), Apply(Op, a.Max, b.Max) }
                    .Where(v => !double.IsNaN(v)).ToList();
                return corners.Count == 0 ? (double.NaN, double.NaN) : (corners.Min(), corners.Max());
            }

            public override string UnitGuess(Func<int, string> channelUnit)
            {
                string a = Left.UnitGuess(channelUnit), b = Right.UnitGuess(channelUnit);
                switch (Op)
                {
                    case '+':
                    case '-':
                        // A dimensionless side takes the other side's unit. Otherwise the left
                        // unit is kept without checking that both agree.
                        return a == "" ? b : a;
                    case '*':
                        if (a == "") return b;
                        if (b == "") return a;
                        if ((a == "V" && b == "A") || (a == "A" && b == "V")) return "W";
                        // Equal units square, so V times V gives "V²". Different units are joined
                        // with a middle dot.
                        return a == b ? a + "²" : a + "·" + b;
                    case '/':
                        if (b == "") return a;
                        // Equal units cancel, so V/V gives "", and a dimensionless numerator over
                        // A gives "1/A".
                        if (a == b) return "";
                        if (a == "V" && b == "A") return "Ω";
                        return a == "" ? "1/" + b : a + "/" + b;
                    default:
                        // A power keeps the base's unit.
                        return a;
                }
            }
        }

        public sealed class Function : FormulaNode
        {
            public Function(string name, FormulaNode argument) { Name = name; Argument = argument; }
            public string Name { get; }
            public FormulaNode Argument { get; }
            public override IEnumerable<int> Sources => Argument.Sources;

            public override double[] Evaluate(IReadOnlyList<double[]> channels, double sampleInterval, int length)
            {
                var x = Argument.Evaluate(channels, sampleInterval, length);
                var r = new double[length];
                switch (Name)
                {
                    case "integral":
                        double sum = 0;
                        for (int i = 0; i < length; i++)
                        {
                            // Cumulative trapezoid sum starting at 0: x = [0, 2, 2] with interval
                            // 0.5 gives [0, 0.5, 1.5].
                            if (i > 0) sum += (x[i] + x[i - 1]) / 2 * sampleInterval;
                            r[i] = sum;
                        }

                        return r;
                    case "derivative":
                        for (int i = 0; i < length; i++)
                        {
                            // Central difference inside, one-sided at the two ends, and 0 for a
                            // single sample. x = [0, 1, 4] with interval 1 gives [1, 2, 3].
                            int lo = Math.Max(0, i - 1), hi = Math.Min(length - 1, i + 1);
                            r[i] = hi == lo ? 0 : (x[hi] - x[lo]) / ((hi - lo) * sampleInterval);
                        }

                        return r;
                }

                for (int i = 0; i < length; i++) r[i] = Apply(Name, x[i]);
                return r;
            }

            private static double Apply(string name, double v)
            {
                switch (name)
                {
                    case "abs": return Math.Abs(v);
                    case "sqrt": return v < 0 ? double.NaN : Math.Sqrt(v);
                    case "log": return v <= 0 ? double.NaN : Math.Log10(v);
                    case "ln": return v <= 0 ? double.NaN : Math.Log(v);
                    case "exp": return Math.Exp(v);
                    case "sin": return Math.Sin(v);
                    case "cos": return Math.Cos(v);
                    case "tan": return Math.Tan(v);
                    // An unknown name passes the value through unchanged.
                    default: return v;
                }
            }

            public override (double Min, double Max) RangeGuess(Func<int, (double Min, double Max)> channelRange)
            {
                var a = Argument.RangeGuess(channelRange);
                // big is the largest magnitude in the argument range; abs, integral and derivative
                // use it for their guess.
                double big = Math.Max(Math.Abs(a.Min), Math.Abs(a.Max));
                switch (Name)
                {
                    case "abs": return (0, big);
                    case "sin":
                    case "cos": return (-1, 1);
                    case "sqrt": return (0, Math.Sqrt(Math.Max(0, a.Max)));
                    case "log":
                    case "ln":
                    // These functions rise steadily, so mapping the two ends gives the range. The
                    // 1e-12 floor keeps log defined: (-1, 100) under log gives (-12, 2).
                    case "exp": return (Apply(Name, Math.Max(a.Min, 1e-12)), Apply(Name, Math.Max(a.Max, 1e-12)));
                    case "integral":
                    case "derivative": return (-big, big);
                    // tan and unknown names give no range.
                    default: return (double.NaN, double.NaN);
                }
            }

            public override string UnitGuess(Func<int, string> channelUnit)
            {
                string a = Argument.UnitGuess(channelUnit);
                switch (Name)
                {
                    case "abs": return a;
                    // The square root of "V²" gives "V". Any other non-empty unit gets a "√"
                    // prefix.
                    case "sqrt": return a.EndsWith("²") ? a.Substring(0, a.Length - 1) : (a == "" ? "" : "√" + a);
                    case "integral": return a == "" ? "s" : a + "·s";
                    case "derivative": return a == "" ? "/s" : a + "/s";
                    // All other functions, including exp, log and the trigonometric ones, are
                    // treated as dimensionless.
                    default: return "";
                }
            }
        }
    }
}
