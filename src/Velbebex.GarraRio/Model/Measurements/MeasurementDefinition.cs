using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// One kind of measurement: its name (the key <c>Measurements.{Name}</c> and the icon
    /// <c>IconsImages.Measurements_{Name}_alpha_216x136</c>), category, unit and computation.
    /// The computation returns NaN when the trace does not allow the measurement.
    /// </summary>
    public class MeasurementDefinition
    {
        public MeasurementDefinition(string name, MeasurementKind kind, string unit, int sortOrder,
            Func<MeasurementInput, double> compute, bool needsSecondChannel = false, bool usesThreshold = false)
        {
            Name = name;
            Kind = kind;
            Unit = unit;
            SortOrder = sortOrder;
            Compute = compute;
            NeedsSecondChannel = needsSecondChannel;
            UsesThreshold = usesThreshold;
        }

        public string Name { get; }
        public MeasurementKind Kind { get; }

        /// <summary>Unit symbol; "=" means the unit of the source channel, "=²" its square.</summary>
        public string Unit { get; }

        public int SortOrder { get; }
        public Func<MeasurementInput, double> Compute { get; }
        public bool NeedsSecondChannel { get; }

        /// <summary>Whether the 10/90 or 20/80 thresholds and hysteresis apply.</summary>
        public bool UsesThreshold { get; }

        /// <summary>The unit to show, given the unit of the source channel.</summary>
        public string UnitFor(string channelUnit)
        {
            if (Unit == "=") return channelUnit;
            if (Unit == "=²") return channelUnit + "²";
            return Unit;
        }
    }
}
