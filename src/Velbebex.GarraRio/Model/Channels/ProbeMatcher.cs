using System;
using System.Linq;
using Velbebex.GarraRio.Reactive.Probes;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Compares the probe a loaded file expects with the probes of the library.
    /// </summary>
    public static class ProbeMatcher
    {
        /// <summary>Classifies <paramref name="expected"/> against <paramref name="actual"/> (the probe chosen here, or null).</summary>
        public static ProbeMatchItemState Classify(ProbeDefinition expected, ProbeDefinition actual)
        {
            if (expected == null) return ProbeMatchItemState.Full;
            if (string.IsNullOrWhiteSpace(expected.Unit)) return ProbeMatchItemState.UnknownUnit;
            if (actual == null) return ProbeMatchItemState.Missing;
            if (actual.Id == expected.Id && SameScaling(actual, expected) && actual.Unit == expected.Unit) return ProbeMatchItemState.Full;
            if (!string.Equals(actual.Unit, expected.Unit, StringComparison.Ordinal) || !SameScaling(actual, expected))
                return ProbeMatchItemState.Incompatible;
            if (string.Equals(actual.Name, expected.Name, StringComparison.OrdinalIgnoreCase)) return ProbeMatchItemState.IntergenerationMatch;
            return ProbeMatchItemState.ReducedMatch;
        }

        /// <summary>The library's best probe for <paramref name="expected"/>: same id, else same name, else same unit and scaling; null when none.</summary>
        public static ProbeDefinition FindBest(ProbeLibrary library, ProbeDefinition expected)
        {
            if (expected == null) return library.DefaultProbe;
            return library.Probes.FirstOrDefault(p => p.Id == expected.Id)
                   ?? library.Probes.FirstOrDefault(p => string.Equals(p.Name, expected.Name, StringComparison.OrdinalIgnoreCase))
                   ?? library.Probes.FirstOrDefault(p => p.Unit == expected.Unit && SameScaling(p, expected));
        }

        /// <summary>Whether two probes give the same outputs at -10, 0 and +10 V.</summary>
        public static bool SameScaling(ProbeDefinition a, ProbeDefinition b)
        {
            if (a.Scaling == null || b.Scaling == null) return a.Scaling == b.Scaling;
            foreach (var x in new[] { -10.0, 0.0, 10.0 })
            {
                var ya = a.Scaling.ToOutput(x);
                var yb = b.Scaling.ToOutput(x);
                if (Math.Abs(ya - yb) > 1e-9 * Math.Max(1, Math.Abs(ya))) return false;
            }

            return true;
        }
    }
}
