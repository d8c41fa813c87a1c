using Velbebex.Interfaces.Probes;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// A probe of the library: its name, unit and scaling, and the options it brings with it.
    /// </summary>
    public sealed class ProbeDefinition
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>Short text for the probe button and the channel tile (e.g. "x10").</summary>
        public string ShortName { get; set; }

        /// <summary>The unit the scaled values are in (V, A, Pa, ...).</summary>
        public string Unit { get; set; } = "V";

        public ProbeGroup Group { get; set; } = ProbeGroup.CustomProbes;

        public HardwareGroup HardwareGroup { get; set; } = HardwareGroup.Custom;

        public ProbeScaling Scaling { get; set; } = ProbeScaling.Gain(1);

        /// <summary>Built-in probes cannot be edited or deleted.</summary>
        public bool IsBuiltIn { get; set; }

        /// <summary>A user gain factor (current clamps), 1 when unused.</summary>
        public bool HasKFactor { get; set; }

        /// <summary>Software high-pass cutoff in Hz applied by the probe options; 0 is off.</summary>
        public double LowCutoffFrequency { get; set; }

        /// <summary>The software filter the probe options chose ("None" when off).</summary>
        public string SoftwareFilter { get; set; } = "None";

        /// <summary>Whether a channel with this probe starts in auto range.</summary>
        public bool AutoRange { get; set; }

        /// <summary>The coupling the probe asks for, or null to keep the channel's.</summary>
        public Velbebex.Interfaces.DalDefinitions.Coupling? Coupling { get; set; }

        /// <summary>Whether the probe asks for the bandwidth limit.</summary>
        public bool BandwidthLimit { get; set; }

        public ProbeDefinition Clone() => (ProbeDefinition)MemberwiseClone();

        public override string ToString() => Name;
    }
}
