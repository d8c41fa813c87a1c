using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// Formats numbers with an SI prefix and a fixed number of decimal places ("4.700 kV").
    /// </summary>
    public interface INumberFormatSiDecimalPlaces
    {
        /// <summary>Gives the number of decimal places, read at each use.</summary>
        Func<int> PrecisionDefinitionFunc { get; }

        /// <summary>The text shown for a missing value.</summary>
        string NoValueText { get; }

        /// <summary>The value rounded to the decimal places of its SI mantissa (4712 with 1 place is 4700).</summary>
        double GetFormattedValue(EngineeringNumber value);

        /// <summary>The prefixed number without the unit, e.g. "4.700 k"; NoValueText for null.</summary>
        string GetFormattedCalculatorValue(EngineeringNumber value);

        /// <summary>The prefixed number with its unit, e.g. "4.700 kV"; NoValueText for null.</summary>
        string GetFormattedCalculatorValueAndUnit(EngineeringNumber value);
    }
}
