using System;

namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// Why a channel cannot be used: Soft (blocked by the current settings, e.g. the resolution or
    /// power), Hard (not available on this device).
    /// </summary>
    [Flags]
    public enum ChannelUnavailableStatus
    {
        None = 0,
        Soft = 1,
        Hard = 2
    }
}
