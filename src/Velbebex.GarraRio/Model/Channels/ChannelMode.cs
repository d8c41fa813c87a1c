namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Whether an analog channel is off, on with a range chosen by the user, or on with auto-ranging.
    /// </summary>
    public enum ChannelMode
    {
        Off,
        Manual,
        Auto
    }
}
