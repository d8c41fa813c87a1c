namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>State of the device controller's current device.</summary>
    public enum DeviceState
    {
        NoDevice,
        Opening,
        Open,
        Lost,
        Recovering
    }
}
