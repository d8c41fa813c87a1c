namespace Velbebex.Interfaces.Probes
{
    /// <summary>
    /// The kind of hardware a probe is, which picks its parent button's label and image.
    /// </summary>
    public enum HardwareGroup
    {
        X1,
        X10,
        X100,
        CurrentClamp,
        Pressure,
        Temperature,
        Accelerometer,
        HtPickup,
        Custom
    }
}
