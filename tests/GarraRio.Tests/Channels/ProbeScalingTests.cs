/*
 * Tests probe scaling and the probe library. TableProbeScaling interpolates between its points and
 * extends the end segments, and LinearProbeScaling applies a gradient and an offset; both convert
 * in each direction and round-trip through Serialize and ProbeScaling.Deserialize. Every
 * ProbeLibrary here uses its own temp file, so a second library on the same path reads what the
 * first wrote. ProbeMatcher.Classify compares a probe with its library counterpart, which may be
 * null.
 */
using System.IO;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Xunit;

namespace GarraRio.Tests.Channels
{
    public class ProbeScalingTests
    {
        [Fact]
        public void A_probe_table_of_0V_0A_and_1V_10A_turns_half_a_volt_into_5_amps()
        {
            // Half a volt lies midway between 0 V and 1 V, so the output is midway between 0 A and
            // 10 A. ToInput reverses the mapping.
            var table = new TableProbeScaling(new[] { new ProbeTablePoint(0, 0), new ProbeTablePoint(1, 10) });

            Assert.True(table.IsValid);
            Assert.Equal(5, table.ToOutput(0.5), 9);
            Assert.Equal(0.5, table.ToInput(5), 9);
        }

        [Fact]
        public void A_table_is_extended_beyond_its_end_rows()
        {
            // Below the first row the 0→1 slope of 10 per volt continues, giving -10 at -1. Above
            // the last row the 1→2 slope of 30 continues, giving 40 + 30 = 70 at 3. An input of
            // 1.5 interpolates to 25.
            var table = new TableProbeScaling(new[] { new ProbeTablePoint(0, 0), new ProbeTablePoint(1, 10), new ProbeTablePoint(2, 40) });

            Assert.Equal(-10, table.ToOutput(-1), 9);
            Assert.Equal(70, table.ToOutput(3), 9);
            Assert.Equal(25, table.ToOutput(1.5), 9);
        }

        [Fact]
        public void The_equation_scales_by_gradient_and_offset()
        {
            // 8.5 × 4.5 − 4.25 = 34, and an output of 0 needs an input of 4.25 / 8.5 = 0.5. A zero
            // gradient makes the scaling invalid.
            var equation = new LinearProbeScaling(8.5, -4.25);

            Assert.Equal(34, equation.ToOutput(4.5), 9);
            Assert.Equal(0.5, equation.ToInput(0), 9);
            Assert.False(new LinearProbeScaling(0, 1).IsValid);
        }

        [Fact]
        public void Scalings_survive_their_text_form()
        {
            var table = new TableProbeScaling(new[] { new ProbeTablePoint(0, 0), new ProbeTablePoint(1, 10) });
            var back = (TableProbeScaling)ProbeScaling.Deserialize(table.Serialize());

            Assert.Equal(2, back.Points.Count);
            Assert.Equal(10, back.Points[1].Output);
            // Text that is not a scaling form yields null rather than a scaling.
            Assert.Null(ProbeScaling.Deserialize("nonsense"));
        }

        [Fact]
        public void Custom_probes_persist_in_the_library_file()
        {
            var path = Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt");
            var library = new ProbeLibrary(path);
            library.AddOrUpdate(new ProbeDefinition
            {
                Name = "Clamp\tA",
                ShortName = "Clamp",
                Unit = "A",
                Scaling = new TableProbeScaling(new[] { new ProbeTablePoint(0, 0), new ProbeTablePoint(1, 10) })
            });

            var reloaded = new ProbeLibrary(path);
            // The custom probe is taken from the last entry of the reloaded list.
            var probe = reloaded.Probes[reloaded.Probes.Count - 1];

            Assert.Equal("Clamp\tA", probe.Name);
            Assert.Equal("A", probe.Unit);
            Assert.Equal(5, probe.Scaling.ToOutput(0.5), 9);

            // Delete returns true for the custom probe and rewrites the file, since a third
            // library on the same path no longer lists it.
            Assert.True(reloaded.Delete(probe));
            Assert.DoesNotContain(new ProbeLibrary(path).Probes, p => p.Name == "Clamp\tA");
        }

        [Fact]
        public void Picking_a_probe_puts_its_low_pass_filter_on_the_channel()
        {
            var model = new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt")));
            var probe = new ProbeDefinition { Name = "Filtered", ShortName = "Filtered", SoftwareFilter = "LowPass", LowCutoffFrequency = 500 };
            model.ProbeLibrary.AddOrUpdate(probe);
            var channel = model.Channels[0];

            // Selecting the probe copies its LowPass filter and 500 Hz cutoff onto the channel,
            // after which ChannelDsp reports the channel as active.
            new CustomProbeParentButtonViewModel(channel, probe).SelectProbe.Execute(null);

            Assert.True(channel.LowPassEnabled);
            Assert.Equal(500, channel.LowPassCutoffHz);
            Assert.True(ChannelDsp.IsActive(channel));
        }

        [Fact]
        public void Built_in_probes_cannot_be_deleted()
        {
            var library = new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt"));

            // Delete refuses the library's default probe and returns false.
            Assert.False(library.Delete(library.DefaultProbe));
        }

        [Fact]
        public void Probe_mismatch_classification()
        {
            var library = new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt"));
            var x10 = library.Find("x10");
            // Both clones start from x10. One with another Id and name still gives a ReducedMatch,
            // and one with an empty unit gives UnknownUnit; x10 against x1 is Incompatible, and a
            // null library probe is Missing.
            var renamed = x10.Clone();
            renamed.Id = "other";
            renamed.Name = "My x10";
            var unknown = x10.Clone();
            unknown.Unit = "";

            Assert.Equal(ProbeMatchItemState.Full, ProbeMatcher.Classify(x10, x10));
            Assert.Equal(ProbeMatchItemState.ReducedMatch, ProbeMatcher.Classify(renamed, x10));
            Assert.Equal(ProbeMatchItemState.Incompatible, ProbeMatcher.Classify(x10, library.Find("x1")));
            Assert.Equal(ProbeMatchItemState.UnknownUnit, ProbeMatcher.Classify(unknown, x10));
            Assert.Equal(ProbeMatchItemState.Missing, ProbeMatcher.Classify(x10, null));
        }
    }
}
