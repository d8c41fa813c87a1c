namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// The gate that combines the conditions of a logic trigger's sources.
    /// </summary>
    public enum LogicOperation
    {
        And,
        Nand,
        Or,
        Nor,
        Xor,
        Xnor
    }
}
