using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// SI prefix with a fixed number of decimal places: 4712 V with 3 places is "4.712 kV".
    /// </summary>
    public sealed class NumberFormatSiDecimalPlaces : INumberFormatSiDecimalPlaces
    {
        private NumberFormatSiDecimalPlaces(Func<int> decimalPlaces, string noValueText)
        {
            PrecisionDefinitionFunc = decimalPlaces ?? (() => 3);
            NoValueText = noValueText ?? string.Empty;
        }

        public Func<int> PrecisionDefinitionFunc { get; }

        public string NoValueText { get; }

        public static INumberFormatSiDecimalPlaces CreateSiDecimalPlaces(int decimalPlaces, string noValueText)
        {
            return new NumberFormatSiDecimalPlaces(() => decimalPlaces, noValueText);
        }

        public static INumberFormatSiDecimalPlaces CreateSiDecimalPlaces(Func<int> decimalPlaces, string noValueText)
        {
            return new NumberFormatSiDecimalPlaces(decimalPlaces, noValueText);
        }

        public double GetFormattedValue(EngineeringNumber value)
        {
            return value == null ? double.NaN : EngineeringNumber.RoundToDecimalPlaces(value.Value, PrecisionDefinitionFunc());
        }

        public string GetFormattedCalculatorValue(EngineeringNumber value)
        {
            return value == null || !value.IsValid
                ? NoValueText
                : EngineeringNumber.FormatDecimalPlaces(value.Value, string.Empty, PrecisionDefinitionFunc());
        }

        public string GetFormattedCalculatorValueAndUnit(EngineeringNumber value)
        {
            return value == null || !value.IsValid
                ? NoValueText
                : EngineeringNumber.FormatDecimalPlaces(value.Value, value.Unit, PrecisionDefinitionFunc());
        }
    }
}
