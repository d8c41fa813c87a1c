using System.Collections.Generic;

namespace GarraRio.Tests.SerialDecoding
{
    /// <summary>Builds logic-level sample buffers (0 V low, 3.3 V high) for the decoder tests.</summary>
    internal static class SerialSignals
    {
        public const float High = 3.3f;

        /// <summary>
        /// An idle-high UART line carrying <paramref name="value"/> (8 data bits, LSB first) with an
        /// optional parity bit and one stop bit, <paramref name="samplesPerBit"/> samples a bit.
        /// </summary>
        public static float[] Uart(int value, int samplesPerBit, bool? parityBit = null)
        {
            var bits = new List<bool> { true, true, false };
            for (int b = 0; b < 8; b++) bits.Add(((value >> b) & 1) == 1);
            if (parityBit.HasValue) bits.Add(parityBit.Value);
            bits.Add(true);
            bits.Add(true);
            bits.Add(true);
            return Expand(bits, samplesPerBit);
        }

        /// <summary>
        /// An I²C write of <paramref name="data"/> to 7-bit <paramref name="address"/>: start,
        /// address + W, ack, data, ack, stop. Returns (SDA, SCL), 4 samples a quarter clock.
        /// </summary>
        public static (float[] Sda, float[] Scl) I2cWrite(int address, int data)
        {
            var sda = new List<bool>();
            var scl = new List<bool>();
            void Step(bool d, bool c)
            {
                for (int i = 0; i < 4; i++)
                {
                    sda.Add(d);
                    scl.Add(c);
                }
            }

            void Bit(bool d)
            {
                Step(d, false);
                Step(d, true);
                Step(d, true);
                Step(d, false);
            }

            Step(true, true);
            Step(true, true);
            Step(false, true); // start: SDA falls while SCL is high
            Step(false, false);
            int first = (address << 1) | 0;
            for (int b = 7; b >= 0; b--) Bit(((first >> b) & 1) == 1);
            Bit(false); // ack
            for (int b = 7; b >= 0; b--) Bit(((data >> b) & 1) == 1);
            Bit(false); // ack
            Step(false, false);
            Step(false, true);
            Step(true, true); // stop: SDA rises while SCL is high
            Step(true, true);
            return (ToVolts(sda), ToVolts(scl));
        }

        public static float[] Expand(IList<bool> bits, int samplesPerBit)
        {
            var samples = new float[bits.Count * samplesPerBit];
            for (int i = 0; i < samples.Length; i++) samples[i] = bits[i / samplesPerBit] ? High : 0f;
            return samples;
        }

        public static float[] ToVolts(IList<bool> levels)
        {
            var samples = new float[levels.Count];
            for (int i = 0; i < samples.Length; i++) samples[i] = levels[i] ? High : 0f;
            return samples;
        }
    }
}
