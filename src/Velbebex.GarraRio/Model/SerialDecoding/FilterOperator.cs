namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>Comparison of a table filter.</summary>
    public enum FilterOperator
    {
        Equals,
        NotEquals,
        Contains,
        GreaterThan,
        LessThan
    }
}
