namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// How captures wait for a trigger: not at all, with a timeout, every time, or once.
    /// </summary>
    public enum TriggerMode
    {
        None,
        Auto,
        Repeat,
        Single
    }
}
