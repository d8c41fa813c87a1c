/*
 * Checks digital pins, ports and groups on a bare ChannelSettingsModel. A group reads a port value
 * through the pins added to it, an inverted pin reads the opposite level, a port threshold is
 * stepped and clamped, and DefaultSetup clears the groups and resets channel inversion.
 */
using System.IO;
using Velbebex.GarraRio.Model.Channels;
using Xunit;

namespace GarraRio.Tests.Channels
{
    public class DigitalChannelsTests
    {
        private static ChannelSettingsModel NewModel() =>
            new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + System.Guid.NewGuid().ToString("N"), "probes.txt")));

        [Fact]
        public void A_digital_group_of_pins_0_to_3_reads_the_value_the_pins_carry()
        {
            var model = NewModel();
            var group = model.CreateDigitalGroup();
            var pins = model.DigitalPorts[0].Pins;
            // Pins are added from 3 down to 0, so pin 3 becomes the group's most significant bit.
            // 0b1010 sets pins 3 and 1, which reads as 0xA and formats as A; the reverse order
            // would read 5.
            for (var i = 3; i >= 0; i--) group.Pins.Add(pins[i]);

            Assert.Equal(0xA, group.ReadValue(0b1010));
            Assert.Equal("A", group.Format(group.ReadValue(0b1010)));
        }

        [Fact]
        public void An_inverted_pin_reads_the_opposite_level()
        {
            var model = NewModel();
            var pin = model.DigitalPorts[0].Pins[2];
            pin.IsInverted = true;

            // Pin 2 is bit 2 of the port value. 0b100 sets it, which the inversion reads as false,
            // and 0 reads as true.
            Assert.False(pin.Read(0b100));
            Assert.True(pin.Read(0));
        }

        [Fact]
        public void The_port_threshold_is_stepped_and_clamped()
        {
            var port = NewModel().DigitalPorts[0];
            port.Threshold = 1.5;
            // One step up from 1.5 gives 1.6, and an assigned 9 is clamped to 5.
            port.StepThreshold(+1);
            Assert.Equal(1.6, port.Threshold, 9);

            port.Threshold = 9;
            Assert.Equal(5, port.Threshold, 9);
        }

        [Fact]
        public void Default_setup_removes_the_groups_and_restores_the_channels()
        {
            var model = NewModel();
            model.CreateDigitalGroup();
            model.Channels[0].IsInverted = true;

            model.DefaultSetup();

            Assert.Empty(model.DigitalGroups);
            Assert.False(model.Channels[0].IsInverted);
        }
    }
}
