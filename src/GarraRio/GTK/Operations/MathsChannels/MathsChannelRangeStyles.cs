namespace GarraRio.GTK.Operations.MathsChannels
{
    /// <summary>The CSS classes the maths channel range editor switches between.</summary>
    public static class MathsChannelRangeStyles
    {
        public const string Valid = "valid";
        public const string Invalid = "invalid";

        public static string For(bool isValid) => isValid ? Valid : Invalid;
    }
}
