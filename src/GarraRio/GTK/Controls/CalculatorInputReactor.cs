using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Reflection;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// The calculator's input logic: digits, the decimal separator, sign, backspace and SI
    /// prefixes build a number; it is written to the view model's EngineeringNumber property at
    /// each keystroke (every model but WhenFinished) or on <see cref="CommitValue"/>
    /// (WhenFinished). A value that does not parse or lies outside the range is not written: the
    /// property keeps, or gets back, the value it had when the entry began, and gets an error.
    /// </summary>
    public sealed class CalculatorInputReactor<TViewModel> : IReactor
        where TViewModel : ViewModelBase
    {
        private const int MaxDigits = 12;
        private static readonly int[] PrefixMagnitudes = { -12, -9, -6, -3, 0, 3, 6, 9 };

        private readonly TViewModel viewModel;
        private readonly PropertyInfo valueProperty;
        private readonly PropertyInfo rangeProperty;
        private readonly Func<int> precision;
        private readonly CalculatorCommitModel commitModel;
        private readonly Subject<string> input = new Subject<string>();
        private readonly IDisposable inputSubscription;
        private readonly string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        private List<int> magnitudeValues = new List<int>();
        private string text = "0";
        private int magnitude;
        private string unit = string.Empty;
        private EngineeringNumber entered;
        private bool replaceOnNextDigit = true;

        public CalculatorInputReactor(
            TViewModel viewModel,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
            Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression,
            Func<int> precision,
            CalculatorCommitModel commitModel)
        {
            this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            valueProperty = PropertyOf(valueExpression) ?? throw new ArgumentException("The value expression must name a property.", nameof(valueExpression));
            rangeProperty = PropertyOf(rangeExpression);
            this.precision = precision ?? (() => 3);
            this.commitModel = commitModel;
            inputSubscription = input.Subscribe(OnInput);
            Reset(true);
        }

        public ISubject<string> Input => input;

        public string Value => text;

        public IList<string> Magnitudes => magnitudeValues.Select(m => EngineeringNumber.PrefixFor(m) + unit).ToList();

        public event Action<string> ValueChanged;

        public event Action<string> UnitChanged;

        /// <summary>The number the text and prefix stand for, or null when the text is not a number.</summary>
        public EngineeringNumber TypedValue
        {
            get
            {
                string invariant = text.Replace(decimalSeparator, ".");
                if (!double.TryParse(invariant, NumberStyles.Float, CultureInfo.InvariantCulture, out double mantissa))
                {
                    return null;
                }

                return new EngineeringNumber(mantissa * Math.Pow(10, magnitude), unit);
            }
        }

        // Only WhenFinished waits (the body commits it when hidden); the close, lost-focus and
        // commit-once models write as they go, as CalculatorEntry's close only rounds the value.
        private bool IsEager => commitModel != CalculatorCommitModel.WhenFinished;

        public void Reset(bool replaceOnNextDigit)
        {
            var current = valueProperty.GetValue(viewModel) as EngineeringNumber;
            entered = current;
            unit = current?.Unit ?? Range?.Max?.Unit ?? string.Empty;
            double value = current?.IsValid == true ? current.Value : 0d;
            magnitudeValues = ComputeMagnitudes(EngineeringNumber.MagnitudeOf(value));
            magnitude = Nearest(EngineeringNumber.MagnitudeOf(value));
            double mantissa = value / Math.Pow(10, magnitude);
            int places = Math.Max(0, Math.Min(9, precision()));
            text = Math.Round(mantissa, places).ToString("0." + new string('#', Math.Max(1, places)), CultureInfo.CurrentCulture);
            this.replaceOnNextDigit = replaceOnNextDigit;
            // The text now shows the property's own value, so an error left by a refused entry goes.
            if (viewModel.GetErrors(valueProperty.Name).Cast<string>().Any())
            {
                viewModel.SetErrors(valueProperty.Name, null);
            }

            RaiseChanged(true);
        }

        public void CommitValue()
        {
            var typed = TypedValue;
            string propertyName = valueProperty.Name;
            if (typed == null || !typed.IsValid)
            {
                Write(entered);
                viewModel.SetErrors(propertyName, new[] { "The value is not a number." });
                return;
            }

            var range = Range;
            if (range != null && range.Min != null && range.Max != null && (typed.Value < range.Min.Value || typed.Value > range.Max.Value))
            {
                Write(entered);
                viewModel.SetErrors(propertyName, new[] { string.Format(CultureInfo.CurrentCulture, "The value must be between {0} and {1}.", range.Min, range.Max) });
                return;
            }

            viewModel.SetErrors(propertyName, null);
            Write(typed);
        }

        private void Write(EngineeringNumber value)
        {
            var current = valueProperty.GetValue(viewModel) as EngineeringNumber;
            if (!Equals(current, value) && valueProperty.CanWrite)
            {
                valueProperty.SetValue(viewModel, value);
            }
        }

        private Range<EngineeringNumber> Range => rangeProperty?.GetValue(viewModel) as Range<EngineeringNumber>;

        private void OnInput(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            bool unitChanged = false;
            if (token.Length == 1 && char.IsDigit(token[0]))
            {
                if (replaceOnNextDigit || text == "0")
                {
                    text = token;
                }
                else if (text == "-0")
                {
                    text = "-" + token;
                }
                else if (text.Count(char.IsDigit) < MaxDigits)
                {
                    text += token;
                }
            }
            else if (token == decimalSeparator || token == "." || token == ",")
            {
                if (replaceOnNextDigit)
                {
                    text = "0" + decimalSeparator;
                }
                else if (!text.Contains(decimalSeparator))
                {
                    text += decimalSeparator;
                }
            }
            else if (token == "-")
            {
                // Typed first, "-" starts a new negative entry; later it changes the sign of what is typed.
                text = replaceOnNextDigit ? "-0" : text.StartsWith("-", StringComparison.Ordinal) ? text.Substring(1) : "-" + text;
            }
            else if (token == "Bak")
            {
                text = replaceOnNextDigit || text.Length <= 1 || (text.Length == 2 && text[0] == '-') ? "0" : text.Substring(0, text.Length - 1);
            }
            else if (token.StartsWith("Mag", StringComparison.Ordinal) && int.TryParse(token.Substring(3), out int index))
            {
                if (index < 0 || index >= magnitudeValues.Count)
                {
                    return;
                }

                magnitude = magnitudeValues[index];
                unitChanged = true;
            }
            else if (TryPrefixMagnitude(token, out int prefixMagnitude))
            {
                if (!magnitudeValues.Contains(prefixMagnitude))
                {
                    return;
                }

                magnitude = prefixMagnitude;
                unitChanged = true;
            }
            else if (unit.Length > 0 && unit.StartsWith(token, StringComparison.Ordinal) && magnitudeValues.Contains(0))
            {
                // The unit's own letter (as in "50 V") means no prefix.
                magnitude = 0;
                unitChanged = true;
            }
            else
            {
                return;
            }

            replaceOnNextDigit = false;
            RaiseChanged(unitChanged);
            if (IsEager)
            {
                CommitValue();
            }
        }

        private void RaiseChanged(bool unitChanged)
        {
            ValueChanged?.Invoke(text);
            if (unitChanged)
            {
                UnitChanged?.Invoke(EngineeringNumber.PrefixFor(magnitude) + unit);
            }
        }

        /// <summary>
        /// The prefixes up to the range's largest magnitude, from its smallest (from any when the
        /// range holds zero) or the unit's plain one, whichever is lower; at most four: the plain
        /// one and those nearest the value's, the larger on a tie; without a range milli, unit and
        /// kilo; only the plain one for a whole-number range.
        /// </summary>
        private List<int> ComputeMagnitudes(int around)
        {
            var range = Range;
            if (range?.Min == null || range.Max == null)
            {
                return new List<int> { -3, 0, 3 };
            }

            // A whole-number range (its smallest step whole) is typed without a decimal point, so in digits without a prefix.
            if (range.IsSmallestAbsoluteSet && range.SmallestAbsolute != null && range.SmallestAbsolute.Value == Math.Round(range.SmallestAbsolute.Value))
            {
                return new List<int> { 0 };
            }

            double largest = Math.Max(Math.Abs(range.Min.Value), Math.Abs(range.Max.Value));
            double smallest = range.IsSmallestAbsoluteSet && range.SmallestAbsolute != null
                ? Math.Abs(range.SmallestAbsolute.Value)
                : range.Min.Value <= 0 && range.Max.Value >= 0 ? 0 : Math.Min(Math.Abs(range.Min.Value), Math.Abs(range.Max.Value));
            int high = EngineeringNumber.MagnitudeOf(largest == 0 ? 1 : largest);
            int low = smallest == 0 ? PrefixMagnitudes[0] : EngineeringNumber.MagnitudeOf(smallest);
            var result = PrefixMagnitudes.Where(m => m >= Math.Min(Math.Min(low, high), 0) && m <= high).ToList();
            if (result.Count == 0)
            {
                result.Add(Math.Max(-12, Math.Min(9, high)));
            }

            return result.OrderBy(m => m == 0 ? -1 : Math.Abs(m - around)).ThenByDescending(m => m).Take(4).OrderBy(m => m).ToList();
        }

        private int Nearest(int wanted)
        {
            if (magnitudeValues.Count == 0)
            {
                return 0;
            }

            return magnitudeValues.OrderBy(m => Math.Abs(m - wanted)).ThenByDescending(m => m).First();
        }

        private static bool TryPrefixMagnitude(string token, out int value)
        {
            switch (token)
            {
                case "p": value = -12; return true;
                case "n": value = -9; return true;
                case "u":
                case "µ":
                case "mu": value = -6; return true;
                case "m": value = -3; return true;
                case "k":
                case "K": value = 3; return true;
                case "M": value = 6; return true;
                case "G":
                case "g": value = 9; return true;
                default: value = 0; return false;
            }
        }

        private static PropertyInfo PropertyOf(LambdaExpression expression)
        {
            switch (expression?.Body)
            {
                case MemberExpression member:
                    return member.Member as PropertyInfo;
                case UnaryExpression unary when unary.Operand is MemberExpression member:
                    return member.Member as PropertyInfo;
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            inputSubscription.Dispose();
            input.Dispose();
        }
    }
}
