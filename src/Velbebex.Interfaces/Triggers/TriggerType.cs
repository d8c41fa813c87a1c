namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// The kind of event the trigger looks for. None is used while the trigger mode is None.
    /// </summary>
    public enum TriggerType
    {
        None,
        SimpleEdge,
        AdvancedEdge,
        Window,
        PulseWidth,
        WindowPulseWidth,
        Interval,
        LevelDropout,
        WindowDropout,
        RuntPulse,
        Logic,
        Digital
    }
}
