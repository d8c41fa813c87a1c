namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// The edge a digital trigger waits for on one pin (None: the pin takes part only through the
    /// pattern).
    /// </summary>
    public enum DigitalEdge
    {
        None,
        Rising,
        Falling,
        Either
    }
}
