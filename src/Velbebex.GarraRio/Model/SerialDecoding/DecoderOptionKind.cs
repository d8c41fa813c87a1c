namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>How a decoder option is edited on the wizard's options page.</summary>
    public enum DecoderOptionKind
    {
        Bool,
        BaudRate,
        Integer,
        Float,
        IntPresets,
        Characters,
        ShortEnum,
        LongEnum
    }
}
