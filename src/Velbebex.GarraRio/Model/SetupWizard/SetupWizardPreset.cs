using System.Collections.Generic;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.GarraRio.Model.SetupWizard
{
    /// <summary>
    /// A channel preset of the setup wizard and guided tests: the probe, the input range (± in the
    /// probe's unit), the coupling and the time per division the test needs.
    /// </summary>
    public sealed class SetupWizardPreset
    {
        public SetupWizardPreset(string name, string probeId, double range, Coupling coupling, double timePerDivision, string warning = null)
        {
            Name = name;
            Warning = warning ?? string.Empty;
            ProbeId = probeId;
            Range = range;
            Coupling = coupling;
            TimePerDivision = timePerDivision;
        }

        public string Name { get; }

        /// <summary>The probe's id in the probe library, e.g. "x10".</summary>
        public string ProbeId { get; }

        /// <summary>The input range, ± this value in the probe's unit.</summary>
        public double Range { get; }

        public Coupling Coupling { get; }

        public double TimePerDivision { get; }

        /// <summary>What the user must confirm before a guided test sets this up; empty for none.</summary>
        public string Warning { get; }

        /// <summary>The presets offered, one per common automotive test.</summary>
        public static readonly IReadOnlyList<SetupWizardPreset> All = new[]
        {
            new SetupWizardPreset("Battery voltage", "x1", 20, Coupling.Dc1M, 0.5),
            new SetupWizardPreset("Alternator ripple", "x1", 1, Coupling.Ac1M, 0.001),
            new SetupWizardPreset("Crank sensor", "x1", 20, Coupling.Ac1M, 0.01),
            new SetupWizardPreset("Cam sensor", "x1", 20, Coupling.Dc1M, 0.01),
            new SetupWizardPreset("Injector voltage", "x10", 100, Coupling.Dc1M, 0.002),
            new SetupWizardPreset("Ignition primary", "x10", 200, Coupling.Dc1M, 0.002,
                "Ignition primary voltages reach several hundred volts: connect the probe with the ignition off."),
            new SetupWizardPreset("Ignition secondary", "htPickup", 20000, Coupling.Dc1M, 0.001,
                "High voltage: clip the HT pickup onto the lead with the engine off, and keep clear of the lead while it runs."),
            new SetupWizardPreset("Starter current", "clamp600A", 500, Coupling.Dc1M, 0.2),
            new SetupWizardPreset("Relative compression", "clamp600A", 500, Coupling.Dc1M, 0.2),
            new SetupWizardPreset("Lambda sensor", "x1", 1, Coupling.Dc1M, 0.5),
        };
    }
}
