/*
 * Tests for the serial decoders working on generated sample arrays. Frames are built by
 * SerialSignals at SamplesPerBit samples per bit and decoded at the matching Interval, so each bit
 * is 20 samples long. The tests cover UART framing, drift, buffer ends and parity, an I2C write, a
 * parallel bus in both bit orders, and the default name the wizard gives a decoder. Each Decode
 * call takes one sample array per line and returns packets whose Fields hold the decoded values.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Xunit;

namespace GarraRio.Tests.SerialDecoding
{
    public class DecoderTests
    {
        private const double Baud = 9600;
        private const int SamplesPerBit = 20;
        /// <summary>
        /// 1 / 9600 / 20 ≈ 5.21 µs between samples, which is 192 000 samples per second.
        /// </summary>
        private const double Interval = 1.0 / Baud / SamplesPerBit;

        [Fact]
        public void A_uart_frame_of_0x55_at_9600_baud_decodes_to_0x55()
        {
            var uart = new UartDecoder { BaudRate = Baud };

            var packets = uart.Decode(new[] { SerialSignals.Uart(0x55, SamplesPerBit) }, Interval);

            var packet = Assert.Single(packets);
            Assert.Equal(0x55L, packet.Fields["Data"]);
            Assert.False(packet.IsError);
        }

        [Fact]
        public void Back_to_back_frames_from_a_sender_0_2_percent_fast_decode_as_0x41_0xDA()
        {
            // Two idle high bits come first, so the falling edge of the first start bit is inside
            // the buffer.
            var bits = new List<bool> { true, true };
            foreach (int value in new[] { 0x41, 0xDA })
            {
                bits.Add(false);
                // Each frame is a low start bit, eight data bits with the least significant first,
                // and a high stop bit.
                for (int b = 0; b < 8; b++) bits.Add(((value >> b) & 1) == 1);
                bits.Add(true);
            }

            bits.Add(true);
            // Dividing the interval by 1.002 tells the decoder that the samples are closer
            // together than they are. Each bit then lasts 0.2 % less time than the nominal bit at
            // 9600 baud. Over a 10-bit frame that drift is 0.02 of a bit, small enough for both
            // frames to decode.
            var packets = new UartDecoder { BaudRate = Baud }.Decode(new[] { SerialSignals.Expand(bits, SamplesPerBit) }, Interval / 1.002);

            Assert.Equal(new[] { 0x41L, 0xDAL }, packets.Select(p => (long)p.Fields["Data"]));
        }

        [Fact]
        public void A_new_decoder_switched_to_i2c_in_the_wizard_is_named_i2c_1()
        {
            var model = new SerialDecodingModel();
            model.StartNew();

            new SerialDecoderChoiceViewModel(model, "I2C").SelectCommand.Execute(null);

            Assert.Equal("I2C 1", model.Editing.Name);
        }

        [Fact]
        public void A_start_bit_in_the_last_half_bit_of_the_buffer_gives_no_packet()
        {
            // The line falls 5 samples before the end: the middle of the start bit is past the end.
            var line = SerialSignals.ToVolts(Enumerable.Repeat(true, 40).Concat(Enumerable.Repeat(false, 5)).ToList());

            // Half a bit is 10 samples, but only 5 low samples follow the fall, so the start bit
            // cannot be checked at its middle.
            Assert.Empty(new UartDecoder { BaudRate = Baud }.Decode(new[] { line }, Interval));
        }

        [Fact]
        public void A_parity_error_sets_the_error_flag()
        {
            // 0x55 has four ones: even parity needs a 0 parity bit, so a 1 is wrong.
            var uart = new UartDecoder { BaudRate = Baud, Parity = "Even" };

            var good = uart.Decode(new[] { SerialSignals.Uart(0x55, SamplesPerBit, false) }, Interval);
            var bad = uart.Decode(new[] { SerialSignals.Uart(0x55, SamplesPerBit, true) }, Interval);

            Assert.False(Assert.Single(good).IsError);
            var packet = Assert.Single(bad);
            Assert.True(packet.IsError);
            Assert.Equal(false, packet.Fields["Parity"]);
        }

        [Fact]
        public void An_i2c_write_to_0x50_decodes_its_address_and_data()
        {
            // The helper returns the data line and the clock line. Decode takes them in that
            // order.
            var (sda, scl) = SerialSignals.I2cWrite(0x50, 0x55);
            var i2c = new I2cDecoder();

            var packets = i2c.Decode(new[] { sda, scl }, 1e-6);

            var packet = Assert.Single(packets);
            Assert.Equal(0x50L, packet.Fields["Address"]);
            Assert.Equal("Write", packet.Fields["ReadWrite"]);
            Assert.Equal(0x55L, packet.Fields["Data"]);
            Assert.False(packet.IsError);
        }

        [Fact]
        public void The_bus_reads_its_pins_msb_first_and_reversed_when_set()
        {
            // Pins D3..D0 on channels 0..3 hold 1,0,0,0 and then 1,1,0,0.
            var samples = new[]
            {
                new[] { 3.3f, 3.3f, 3.3f, 3.3f },
                new[] { 0f, 0f, 3.3f, 3.3f },
                new[] { 0f, 0f, 0f, 0f },
                new[] { 0f, 0f, 0f, 0f }
            };
            // Each inner array is one channel over four sample times. Channel 0 holds the most
            // significant bit unless Reversed is set.
            var bus = new ParallelBusDecoder();

            var msbFirst = bus.Decode(samples, 1e-6).Select(p => (long)p.Fields["Data"]).ToList();
            bus.Reversed = true;
            var reversed = bus.Decode(samples, 1e-6).Select(p => (long)p.Fields["Data"]).ToList();

            // Four sample times give only two values, because times 0–1 and 2–3 hold the same
            // pins. Reversing turns 1000 into 0001 and 1100 into 0011.
            Assert.Equal(new[] { 0b1000L, 0b1100L }, msbFirst);
            Assert.Equal(new[] { 0b0001L, 0b0011L }, reversed);
        }
    }
}
