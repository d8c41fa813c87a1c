namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// The direction of a threshold crossing (edge types) or of a window change (window types).
    /// </summary>
    public enum ReactiveTriggerThresholdDirection
    {
        None,
        Rising,
        Falling,
        RisingOrFalling,
        Above,
        Below,
        Enter,
        Exit,
        EnterOrExit,
        Inside,
        Outside,
        PositiveRunt,
        NegativeRunt,
        PositiveOrNegativeRunt
    }
}
