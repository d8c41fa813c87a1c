using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>A protocol decoder: its inputs and options, the columns it produces, and the decoding of samples into packets.</summary>
    public abstract class SerialDecoderBase
    {
        public abstract string Protocol { get; }

        public List<DecoderInput> Inputs { get; } = new List<DecoderInput>();

        public List<DecoderOption> Options { get; } = new List<DecoderOption>();

        /// <summary>The field names, in column order (Time and Error come first in the table).</summary>
        public abstract IReadOnlyList<string> FieldNames { get; }

        public DecoderOption Option(string name) => Options.First(o => o.Name == name);

        /// <summary>Decodes samples[channel][index] spaced by sampleInterval seconds.</summary>
        public abstract List<SerialPacket> Decode(IReadOnlyList<float[]> samples, double sampleInterval);

        /// <summary>The logic levels of an input, or null when it has no source.</summary>
        protected bool[] Logic(DecoderInput input, IReadOnlyList<float[]> samples)
        {
            if (input.Source < 0 || input.Source >= samples.Count || samples[input.Source] == null) return null;
            return LogicConverter.ToLogic(samples[input.Source], input.Threshold, input.Hysteresis, input.Invert);
        }
    }
}
