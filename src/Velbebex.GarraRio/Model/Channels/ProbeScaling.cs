namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Converts the voltage at the instrument's input into the probe's measured quantity and back.
    /// </summary>
    public abstract class ProbeScaling
    {
        /// <summary>Whether the scaling can be used (a table needs two or more ordered rows).</summary>
        public abstract bool IsValid { get; }

        /// <summary>The probe's output (in its unit) for an input in volts.</summary>
        public abstract double ToOutput(double inputVolts);

        /// <summary>The input in volts that gives the output.</summary>
        public abstract double ToInput(double output);

        /// <summary>A plain gain probe: x1, x10, ...</summary>
        public static ProbeScaling Gain(double gain) => new LinearProbeScaling(gain, 0);

        /// <summary>Text form used by the probe library file.</summary>
        public abstract string Serialize();

        /// <summary>Reads the text form written by <see cref="Serialize"/>; null when it cannot be read.</summary>
        public static ProbeScaling Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text.StartsWith(LinearProbeScaling.Prefix)) return LinearProbeScaling.Parse(text);
            if (text.StartsWith(TableProbeScaling.Prefix)) return TableProbeScaling.Parse(text);
            return null;
        }
    }
}
