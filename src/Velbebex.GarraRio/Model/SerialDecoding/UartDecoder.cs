/*
 * Scans one logic line for UART frames and returns one packet per complete frame, with data value,
 * parity result and error flag. Timing comes from the baud rate option and the sample interval.
 * Every bit is read near its centre, at an offset counted from the start-bit edge. Bit settings
 * are read through the options, so their limits and Changed events apply.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Reactive.SerialDecoding.Protocol.Options;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// UART: idle-high line, a start bit, 5–9 data bits LSB first, optional parity, 1/1.5/2 stop
    /// bits, at the set baud rate. A parity or framing (stop bit) error sets the error flag.
    /// </summary>
    public sealed class UartDecoder : SerialDecoderBase
    {
        public static readonly IReadOnlyList<double> StandardBaudRates = new double[] { 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

        public UartDecoder()
        {
            Inputs.Add(new DecoderInput("Data", true, 0));
            Options.Add(new DecoderOption("BaudRate", DecoderOptionKind.BaudRate, 9600, 50, 10e6, presets: StandardBaudRates));
            Options.Add(new DecoderOption("DataBits", DecoderOptionKind.IntPresets, 8, 5, 9, presets: new double[] { 5, 6, 7, 8, 9 }));
            Options.Add(new DecoderOption("Parity", DecoderOptionKind.ShortEnum, nameof(ParityOption.None), choices: Enum.GetNames(typeof(ParityOption))));
            // Stop bits is a Float option, so 1.5 stays fractional, while the other numeric
            // options round to integers.
            Options.Add(new DecoderOption("StopBits", DecoderOptionKind.Float, 1.0, 1, 2, presets: new[] { 1, 1.5, 2 }));
        }

        public override string Protocol => "UART";

        public override IReadOnlyList<string> FieldNames => new[] { "Data", "Parity" };

        public double BaudRate { get => Option("BaudRate").NumberValue; set => Option("BaudRate").NumberValue = value; }

        public int DataBits { get => (int)Option("DataBits").NumberValue; set => Option("DataBits").NumberValue = value; }

        public string Parity { get => (string)Option("Parity").Value; set => Option("Parity").Value = value; }

        public double StopBits { get => Option("StopBits").NumberValue; set => Option("StopBits").NumberValue = value; }

        public override List<SerialPacket> Decode(IReadOnlyList<float[]> samples, double sampleInterval)
        {
            var packets = new List<SerialPacket>();
            var line = Logic(Inputs[0], samples);
            if (line == null || sampleInterval <= 0) return packets;
            // For example, 9600 baud at 1 µs per sample gives about 104.2 samples per bit.
            double bit = 1.0 / BaudRate / sampleInterval; // samples per bit
            // Below two samples per bit, no frames are decoded.
            if (bit < 2) return packets;
            int dataBits = DataBits;
            bool parity = Parity != nameof(ParityOption.None);
            int i = 1;
            while (i < line.Length)
            {
                // A start bit is a falling edge from idle high.
                if (!(line[i - 1] && !line[i])) { i++; continue; }
                int start = i;
                int mid = Sample(start, bit, 0.5, line.Length);
                if (mid < 0) break;
                // The start bit is checked again at its centre; a line already high there is taken
                // as a glitch, and the scan moves one sample on.
                if (line[mid]) { i++; continue; }
                long value = 0;
                int ones = 0;
                bool complete = true;
                for (int b = 0; b < dataBits; b++)
                {
                    // Data bit b is read 1.5 + b bit times after the edge, the centre of that bit,
                    // and lands at bit position b, LSB first.
                    int at = Sample(start, bit, 1.5 + b, line.Length);
                    if (at < 0) { complete = false; break; }
                    if (line[at]) { value |= 1L << b; ones++; }
                }

                // A frame cut off by the end of the samples ends decoding and is dropped.
                if (!complete) break;
                // The packet spans start bit, data, parity and stop bits: 8 data bits, no parity
                // and 1 stop bit at 10 samples per bit cover 100 samples.
                var packet = new SerialPacket(start * sampleInterval, (start + bit * (1 + dataBits + (parity ? 1 : 0) + StopBits)) * sampleInterval);
                packet.Fields["Data"] = value;
                double next = 1.5 + dataBits;
                if (parity)
                {
                    int at = Sample(start, bit, next, line.Length);
                    if (at < 0) break;
                    bool p = line[at];
                    // Even parity needs an even count of ones including the parity bit; every
                    // setting other than None and Even is checked as odd.
                    bool ok = Parity == nameof(ParityOption.Even) ? ((ones + (p ? 1 : 0)) % 2 == 0) : ((ones + (p ? 1 : 0)) % 2 == 1);
                    packet.Fields["Parity"] = ok;
                    if (!ok) { packet.IsError = true; packet.ErrorText = "Parity"; }
                    next += 1;
                }
                else
                {
                    // Without parity the Parity field reports true, so every packet carries both
                    // fields.
                    packet.Fields["Parity"] = true;
                }

                int stopAt = Sample(start, bit, next, line.Length);
                // A low line at the first stop bit's centre is a framing error; when parity also
                // failed, the text stays "Parity", and a stop bit past the end is not checked.
                if (stopAt >= 0 && !line[stopAt])
                {
                    packet.IsError = true;
                    packet.ErrorText = packet.ErrorText ?? "Framing";
                }

                packets.Add(packet);
                // Scanning resumes at the stop bit's centre, so the next start edge is sought
                // after it: 8N1 at 10 samples per bit resumes 95 samples after the start.
                i = (int)Math.Ceiling(start + bit * next);
            }

            return packets;
        }

        private static int Sample(int start, double bit, double bits, int length)
        {
            // The offset is rounded to the nearest sample, and −1 marks a position at or past the
            // end.
            int at = (int)Math.Round(start + bit * bits);
            return at < length ? at : -1;
        }
    }
}
