namespace Velbebex.Interfaces.Viewports.Enums
{
    /// <summary>The kind of content a viewport member shows.</summary>
    public enum ViewportMemberType
    {
        Graph,
        ThumbnailViewer,
        Notes,
        Measurements,
        ConnectDetect,
        ChannelLabels,
        SerialDecodingTable,
        Awg,
        Masks
    }
}
