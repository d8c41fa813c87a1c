using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// Formats numbers with an SI prefix and a number of significant figures ("4.71 kV").
    /// </summary>
    public interface INumberFormatSignificantFigures
    {
        /// <summary>Gives the number of significant figures, read at each use.</summary>
        Func<int> PrecisionDefinitionFunc { get; }

        /// <summary>The text shown for a missing value.</summary>
        string NoValueText { get; }

        /// <summary>The value rounded to the significant figures (4712 with 2 figures is 4700).</summary>
        double GetFormattedValue(EngineeringNumber value);

        /// <summary>The text for a text box, e.g. "4.71 kV"; NoValueText for null.</summary>
        string GetFormattedTextBoxString(EngineeringNumber value);
    }
}
