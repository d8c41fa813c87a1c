/*
 * Checks the static ChannelDsp operations. Each one rewrites the given float array in place, which
 * is why the assertions read the same array after the call: a moving average over a window, a
 * shift that delays the samples, and a low-pass filter.
 */
using Velbebex.GarraRio.Model.Channels;
using Xunit;

namespace GarraRio.Tests.Channels
{
    public class ChannelDspTests
    {
        [Fact]
        public void One_bit_of_resolution_enhancement_averages_four_samples()
        {
            // This is a 0/4 alternation, so any four consecutive samples sum to 8. Wherever a full
            // four-sample window is available the average settles at 2, as checked at indices 3
            // and 4.
            var samples = new float[] { 0, 4, 0, 4, 0, 4, 0, 4 };

            ChannelDsp.MovingAverage(samples, 4);

            Assert.Equal(2, samples[3], 5);
            Assert.Equal(2, samples[4], 5);
        }

        [Fact]
        public void Deskew_delays_the_samples()
        {
            var samples = new float[] { 1, 2, 3, 4 };

            // Shifting by 1 moves each sample one place later and repeats the first value at the
            // start, giving 1, 1, 2, 3. The last input sample drops out.
            ChannelDsp.Shift(samples, 1);

            Assert.Equal(new float[] { 1, 1, 2, 3 }, samples);
        }

        [Fact]
        public void The_low_pass_filter_keeps_dc_and_damps_a_fast_alternation()
        {
            var dc = new float[] { 1, 1, 1, 1 };
            ChannelDsp.LowPass(dc, 1000, 1e-6);
            Assert.Equal(1, dc[3], 5);

            var fast = new float[100];
            for (var i = 0; i < fast.Length; i++) fast[i] = i % 2 == 0 ? 1 : -1;
            ChannelDsp.LowPass(fast, 1000, 1e-6);
            // The input swings by 2 between samples; what passes the filter swings by far less.
            Assert.True(System.Math.Abs(fast[99] - fast[98]) < 0.1);
        }
    }
}
