using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// A maths channel: name, formula, colour, unit and range (each a best guess from the formula
    /// unless entered), scale and offset; its samples are computed from its sources per capture.
    /// </summary>
    public class MathsChannel
    {
        public string Name { get; set; } = "";
        public string Formula { get; set; } = "";

        /// <summary>Colour as #RRGGBB.</summary>
        public string Colour { get; set; } = "#FF8000";

        /// <summary>Entered unit; null or empty means the best guess.</summary>
        public string Unit { get; set; }

        /// <summary>Entered range; null means the best guess.</summary>
        public double? RangeMin { get; set; }
        public double? RangeMax { get; set; }

        public double Scale { get; set; } = 1;
        public double Offset { get; set; }

        /// <summary>Shown on the graph.</summary>
        public bool Active { get; set; }

        /// <summary>One of the channels the program provides, not deletable.</summary>
        public bool BuiltIn { get; set; }

        /// <summary>Saved in the library.</summary>
        public bool InLibrary { get; set; }

        /// <summary>The last computed samples.</summary>
        public double[] Samples { get; private set; } = Array.Empty<double>();

        public bool IsFormulaValid => FormulaParser.IsValid(Formula);

        public string EffectiveUnit(Func<int, string> channelUnit) =>
            !string.IsNullOrEmpty(Unit) ? Unit : (FormulaParser.TryParse(Formula, out var n, out _) ? n.UnitGuess(channelUnit) : "");

        public (double Min, double Max) EffectiveRange(Func<int, (double Min, double Max)> channelRange)
        {
            var guess = FormulaParser.TryParse(Formula, out var n, out _) ? n.RangeGuess(channelRange) : (double.NaN, double.NaN);
            return (RangeMin ?? guess.Item1, RangeMax ?? guess.Item2);
        }

        /// <summary>Computes the samples from the channel buffers; scale and offset apply to the result.</summary>
        public double[] Compute(IReadOnlyList<double[]> channels, double sampleInterval)
        {
            if (!FormulaParser.TryParse(Formula, out var node, out _)) return Samples = Array.Empty<double>();
            int length = FormulaNode.LengthOf(channels, node.Sources);
            if (length == 0 && !System.Linq.Enumerable.Any(node.Sources)) length = channels.Count > 0 && channels[0] != null ? channels[0].Length : 0;
            var values = node.Evaluate(channels, sampleInterval, length);
            for (int i = 0; i < values.Length; i++) values[i] = values[i] * Scale + Offset;
            return Samples = values;
        }

        public MathsChannel Clone() => (MathsChannel)MemberwiseClone();
    }
}
