/*
 * Reads several logic pins as one number per sample and emits a packet each time that number is
 * taken, either on a clock rising edge or whenever the number changes. Inputs[0] is always the
 * clock and the remaining inputs are data pins in MSB-first order. SetPinCount rebuilds that list.
 * The Reversed option flips the bit order only while decoding.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// A parallel bus: data pins listed MSB first (reversed when set), read on each rising edge of
    /// the clock input, or, without a clock, whenever the bus value changes.
    /// </summary>
    public sealed class ParallelBusDecoder : SerialDecoderBase
    {
        public ParallelBusDecoder(int pins = 4)
        {
            Inputs.Add(new DecoderInput("Clock", false, -1));
            // Pins are named from the top down, so four pins become D3, D2, D1, D0 on sources 0 to
            // 3.
            for (int i = 0; i < pins; i++) Inputs.Add(new DecoderInput("D" + (pins - 1 - i), true, i));
            Options.Add(new DecoderOption("Reversed", DecoderOptionKind.Bool, false));
        }

        public override string Protocol => "ParallelBus";

        public override IReadOnlyList<string> FieldNames => new[] { "Data" };

        /// <summary>The data pins, MSB first.</summary>
        public IEnumerable<DecoderInput> DataPins => Inputs.Skip(1);

        public bool Reversed { get => Option("Reversed").Value is bool b && b; set => Option("Reversed").Value = value; }

        /// <summary>Sets the number of data pins (1 to 16), keeping the existing ones.</summary>
        public void SetPinCount(int count)
        {
            count = System.Math.Max(1, System.Math.Min(16, count));
            var pins = DataPins.ToList();
            while (pins.Count < count) pins.Add(new DecoderInput("D", true, -1));
            // Shrinking keeps the first, most significant pins: cutting four pins to two keeps the
            // old D3 and D2, which become D1 and D0.
            pins = pins.Take(count).ToList();
            Inputs.RemoveRange(1, Inputs.Count - 1);
            for (int i = 0; i < pins.Count; i++)
            {
                var old = pins[i];
                // Each kept pin keeps its source, threshold, hysteresis and invert setting under
                // its new name; padded pins arrive with source −1.
                Inputs.Add(new DecoderInput("D" + (count - 1 - i), true, old.Source) { Threshold = old.Threshold, Hysteresis = old.Hysteresis, Invert = old.Invert });
            }
        }

        public override List<SerialPacket> Decode(IReadOnlyList<float[]> samples, double sampleInterval)
        {
            var packets = new List<SerialPacket>();
            var pins = DataPins.Select(p => Logic(p, samples)).ToList();
            // Any unreadable data pin yields no packets, while a missing clock switches to change
            // detection.
            if (pins.Count == 0 || pins.Any(p => p == null)) return packets;
            if (Reversed) pins.Reverse();
            var clock = Logic(Inputs[0], samples);
            int n = pins.Min(p => p.Length);
            long last = -1;
            int lastAt = 0;
            for (int i = 0; i < n; i++)
            {
                long value = 0;
                // The first pin lands in the top bit: pins reading 1, 0, 1, 1 give 0b1011 = 11.
                foreach (var p in pins) value = (value << 1) | (p[i] ? 1L : 0L);
                // With a clock, each rising edge gives a zero-length packet; without one, last
                // starts at −1, so the first sample always opens a packet.
                bool take = clock != null ? (i > 0 && i < clock.Length && clock[i] && !clock[i - 1]) : value != last;
                if (!take) continue;
                // In change mode each new packet ends the previous one at this sample, and the
                // final packet stays zero-length.
                if (clock == null && packets.Count > 0) packets[packets.Count - 1] = Close(packets[packets.Count - 1], i * sampleInterval);
                var packet = new SerialPacket(i * sampleInterval, i * sampleInterval);
                packet.Fields["Data"] = value;
                packets.Add(packet);
                last = value;
                lastAt = i;
            }

            return packets;
        }

        private static SerialPacket Close(SerialPacket p, double end)
        {
            // Builds a copy with the new end, carrying over the error flag, error text and all
            // fields.
            var c = new SerialPacket(p.Start, end) { IsError = p.IsError, ErrorText = p.ErrorText };
            foreach (var kv in p.Fields) c.Fields[kv.Key] = kv.Value;
            return c;
        }
    }
}
