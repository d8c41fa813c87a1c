namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Where the capture engine reads the channel settings (range, probe, coupling, enabled,
    /// offset, invert). The channels model implements it; <see cref="DefaultChannelSettingsSource"/>
    /// stands until then.
    /// </summary>
    public interface IChannelSettingsSource
    {
        /// <summary>Settings of analog channel <paramref name="index"/> (0 = A).</summary>
        ChannelCaptureSettings GetChannelSettings(int index);
    }
}
