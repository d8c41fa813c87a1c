namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>Which edge or level of the external input triggers the generator.</summary>
    public enum ExtTriggerType
    {
        Rising,
        Falling,
        GateHigh,
        GateLow
    }
}
