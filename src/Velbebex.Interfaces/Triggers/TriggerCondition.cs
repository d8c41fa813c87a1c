namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// How a measured time (pulse width, interval, dropout) is compared with time 1 and time 2.
    /// </summary>
    public enum TriggerCondition
    {
        GreaterThan,
        LessThan,
        InRange,
        OutOfRange
    }
}
