using System;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// A whole number in plain digits, without an SI prefix: 2015 is "2015" (e.g. a year). It serves
    /// a calculator as both its calculator and its label format.
    /// </summary>
    public sealed class NumberFormatWholeNumber : INumberFormatSiDecimalPlaces, INumberFormatSignificantFigures
    {
        public NumberFormatWholeNumber(string noValueText)
        {
            NoValueText = noValueText ?? string.Empty;
        }

        public Func<int> PrecisionDefinitionFunc { get; } = () => 0;

        public string NoValueText { get; }

        public double GetFormattedValue(EngineeringNumber value) => value == null ? double.NaN : Math.Round(value.Value);

        public string GetFormattedCalculatorValue(EngineeringNumber value) =>
            value == null || !value.IsValid ? NoValueText : Math.Round(value.Value).ToString("0", CultureInfo.CurrentCulture);

        public string GetFormattedCalculatorValueAndUnit(EngineeringNumber value) =>
            value == null || !value.IsValid || value.Unit.Length == 0 ? GetFormattedCalculatorValue(value) : GetFormattedCalculatorValue(value) + " " + value.Unit;

        public string GetFormattedTextBoxString(EngineeringNumber value) => GetFormattedCalculatorValueAndUnit(value);
    }
}
