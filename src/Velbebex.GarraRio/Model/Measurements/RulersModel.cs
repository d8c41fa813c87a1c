using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Shared state of the rulers: the time rulers, one signal ruler pair per channel, and the
    /// phase rulers (boundary mode, custom bounds and unit, partitions, wrap).
    /// </summary>
    public class RulersModel
    {
        public RulerPair TimeRulers { get; } = new RulerPair(-1, "Time", "s");

        public ObservableCollection<RulerPair> SignalRulers { get; } = new ObservableCollection<RulerPair>
        {
            new RulerPair(0, "A", "V"), new RulerPair(1, "B", "V"), new RulerPair(2, "C", "V"), new RulerPair(3, "D", "V")
        };

        public bool PhaseRulersEnabled { get; set; }

        /// <summary>Degrees, Radians, Percent or Custom.</summary>
        public string PhaseBoundaryMode { get; set; } = "Degrees";
        public double PhaseCustomLower { get; set; }
        public double PhaseCustomUpper { get; set; } = 360;
        public string PhaseCustomUnit { get; set; } = "°";
        public int PhasePartitions { get; set; } = 4;
        public bool PhaseWrap { get; set; }

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public RulerPair SignalRulersOf(int channelIndex) => SignalRulers.FirstOrDefault(r => r.ChannelIndex == channelIndex);

        /// <summary>The lower and upper bound of a phase cycle in the current boundary mode.</summary>
        public (double Lower, double Upper, string Unit) PhaseBounds()
        {
            switch (PhaseBoundaryMode)
            {
                case "Radians": return (0, 2 * Math.PI, "rad");
                case "Percent": return (0, 100, "%");
                case "Custom": return (PhaseCustomLower, PhaseCustomUpper, PhaseCustomUnit);
                default: return (0, 360, "°");
            }
        }

        /// <summary>
        /// The phase of a time between the two time rulers (one cycle), in the current bounds;
        /// with wrap, values outside the cycle fold back into it.
        /// </summary>
        public double PhaseAt(double time)
        {
            double cycle = TimeRulers.Delta;
            if (cycle == 0) return double.NaN;
            double fraction = (time - TimeRulers.First) / cycle;
            if (PhaseWrap) fraction -= Math.Floor(fraction);
            var b = PhaseBounds();
            return b.Lower + fraction * (b.Upper - b.Lower);
        }
    }
}
