namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// When a logic trigger fires: while the gate output is true, or when it goes true or false.
    /// </summary>
    public enum LogicTriggerDirection
    {
        Level,
        GoesTrue,
        GoesFalse
    }
}
