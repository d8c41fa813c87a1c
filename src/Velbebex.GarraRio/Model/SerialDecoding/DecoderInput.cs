namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>One input of a decoder: its source channel, threshold, hysteresis and inversion.</summary>
    public sealed class DecoderInput
    {
        public DecoderInput(string name, bool required = true, int source = -1)
        {
            Name = name;
            IsRequired = required;
            Source = source;
        }

        public string Name { get; }

        public bool IsRequired { get; }

        /// <summary>Index of the analog channel, -1 for none.</summary>
        public int Source { get; set; }

        public double Threshold { get; set; } = 1.5;

        public double Hysteresis { get; set; } = 0.2;

        public bool Invert { get; set; }
    }
}
