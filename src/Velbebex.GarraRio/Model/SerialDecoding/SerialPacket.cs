using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>One decoded packet: its time span, named fields (in column order) and an error flag.</summary>
    public sealed class SerialPacket
    {
        public SerialPacket(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }

        public double End { get; }

        /// <summary>Field name to value: long for numbers, bool for flags, string for text.</summary>
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();

        public bool IsError { get; set; }

        public string ErrorText { get; set; }

        /// <summary>The buffer the packet was decoded from (1-based).</summary>
        public int BufferNumber { get; set; }
    }
}
