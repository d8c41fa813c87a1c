namespace Velbebex.Common.Types.ConnectDetect
{
    /// <summary>Whether a probe tip is in contact with the circuit, per channel.</summary>
    public enum ChannelConnectDetectStatus
    {
        Invalid,
        Unavailable,
        NoConnection,
        GoodConnection,
        Error
    }
}
