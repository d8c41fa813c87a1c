namespace Velbebex.Common.Types.Engineering
{
    /// <summary>
    /// A value with a unit, shown with an SI prefix (4.7 kV, 1 ms).
    /// </summary>
    public interface IEngineeringNumber
    {
        /// <summary>The value in base units (4700 for 4.7 kV).</summary>
        float Value { get; }

        /// <summary>The unit without prefix, e.g. "V", "s", "Hz"; empty for a plain number.</summary>
        string Unit { get; }

        /// <summary>The power of ten of the SI prefix, a multiple of 3 (3 for k, -3 for m).</summary>
        int EngineeringMagnitude { get; }

        /// <summary>The SI prefix symbol for <see cref="EngineeringMagnitude"/> ("k", "m", "µ", or "").</summary>
        string Prefix { get; }

        /// <summary>Formats with the given significant figures; <paramref name="compact"/> drops the space before the prefix and unit.</summary>
        string ToString(int significantFigures, bool keepTrailingZeros, bool compact);
    }
}
