using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// I²C: a start (SDA falls while SCL is high), the 7-bit address and R/W bit, then data bytes,
    /// each followed by the ACK bit, bits read on the rising SCL edge, until a stop (SDA rises while
    /// SCL is high) or a repeated start. Each byte after the address is one packet with the
    /// address, R/W, data and ACK; a NACK sets the error flag.
    /// </summary>
    public sealed class I2cDecoder : SerialDecoderBase
    {
        public I2cDecoder()
        {
            Inputs.Add(new DecoderInput("SDA", true, 0));
            Inputs.Add(new DecoderInput("SCL", true, 1));
            Options.Add(new DecoderOption("ShowAddressPacket", DecoderOptionKind.Bool, false));
        }

        public override string Protocol => "I2C";

        public override IReadOnlyList<string> FieldNames => new[] { "Address", "ReadWrite", "Data", "Ack" };

        public override List<SerialPacket> Decode(IReadOnlyList<float[]> samples, double sampleInterval)
        {
            var packets = new List<SerialPacket>();
            var sda = Logic(Inputs[0], samples);
            var scl = Logic(Inputs[1], samples);
            if (sda == null || scl == null) return packets;
            int n = System.Math.Min(sda.Length, scl.Length);
            bool inFrame = false;
            int bitCount = 0;
            long shift = 0;
            long address = -1;
            string rw = null;
            int byteStart = 0;
            bool showAddress = Option("ShowAddressPacket").Value is bool b && b;
            for (int i = 1; i < n; i++)
            {
                if (scl[i] && scl[i - 1] && sda[i - 1] != sda[i])
                {
                    // Start (falling SDA) or stop (rising SDA) while SCL is high.
                    inFrame = !sda[i];
                    bitCount = 0;
                    shift = 0;
                    address = -1;
                    byteStart = i;
                    continue;
                }

                if (!inFrame || !(scl[i] && !scl[i - 1])) continue;
                if (bitCount == 0) byteStart = i;
                if (bitCount < 8)
                {
                    shift = (shift << 1) | (sda[i] ? 1L : 0L);
                    bitCount++;
                    continue;
                }

                bool ack = !sda[i];
                if (address < 0)
                {
                    address = shift >> 1;
                    rw = (shift & 1) == 1 ? "Read" : "Write";
                    if (showAddress || !ack)
                    {
                        var p = new SerialPacket(byteStart * sampleInterval, i * sampleInterval) { IsError = !ack, ErrorText = ack ? null : "NACK" };
                        p.Fields["Address"] = address;
                        p.Fields["ReadWrite"] = rw;
                        p.Fields["Data"] = null;
                        p.Fields["Ack"] = ack;
                        packets.Add(p);
                    }
                }
                else
                {
                    // A NACK after the last byte of a read is the normal end; after a write it is an error.
                    var p = new SerialPacket(byteStart * sampleInterval, i * sampleInterval) { IsError = !ack && rw == "Write", ErrorText = !ack && rw == "Write" ? "NACK" : null };
                    p.Fields["Address"] = address;
                    p.Fields["ReadWrite"] = rw;
                    p.Fields["Data"] = shift;
                    p.Fields["Ack"] = ack;
                    packets.Add(p);
                }

                bitCount = 0;
                shift = 0;
            }

            return packets;
        }
    }
}
