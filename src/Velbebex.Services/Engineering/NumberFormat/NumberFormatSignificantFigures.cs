using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// SI prefix with a number of significant figures: 4712 V with 3 figures is "4.71 kV"; trailing
    /// zeros are dropped ("1 V", not "1.00 V").
    /// </summary>
    public sealed class NumberFormatSignificantFigures : INumberFormatSignificantFigures
    {
        private NumberFormatSignificantFigures(Func<int> significantFigures, string noValueText)
        {
            PrecisionDefinitionFunc = significantFigures ?? (() => 3);
            NoValueText = noValueText ?? string.Empty;
        }

        public Func<int> PrecisionDefinitionFunc { get; }

        public string NoValueText { get; }

        public static INumberFormatSignificantFigures CreateSignificantFigures(int significantFigures, string noValueText)
        {
            return new NumberFormatSignificantFigures(() => significantFigures, noValueText);
        }

        public static INumberFormatSignificantFigures CreateSignificantFigures(Func<int> significantFigures, string noValueText)
        {
            return new NumberFormatSignificantFigures(significantFigures, noValueText);
        }

        public double GetFormattedValue(EngineeringNumber value)
        {
            return value == null ? double.NaN : EngineeringNumber.RoundToSignificantFigures(value.Value, PrecisionDefinitionFunc());
        }

        public string GetFormattedTextBoxString(EngineeringNumber value)
        {
            return value == null || !value.IsValid
                ? NoValueText
                : EngineeringNumber.FormatSignificantFigures(value.Value, value.Unit, PrecisionDefinitionFunc());
        }
    }
}
