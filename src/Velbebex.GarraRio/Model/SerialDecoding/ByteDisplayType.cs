namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>How packet values are shown ("SerialDecoding.ByteDisplayType_{0}").</summary>
    public enum ByteDisplayType
    {
        Hex,
        Binary,
        Decimal,
        Ascii
    }
}
