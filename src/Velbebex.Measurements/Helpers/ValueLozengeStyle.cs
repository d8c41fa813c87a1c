namespace Velbebex.Measurements.Helpers
{
    /// <summary>
    /// How much a measurement (or mask) tile shows: Compact (value only), Complex (value and
    /// statistics, two rows) or Large (everything, one tile per row, wider).
    /// </summary>
    public enum ValueLozengeStyle
    {
        Compact,
        Complex,
        Large,

        /// <summary>The mask tiles' name for <see cref="Complex"/>.</summary>
        Detailed = Complex
    }
}
