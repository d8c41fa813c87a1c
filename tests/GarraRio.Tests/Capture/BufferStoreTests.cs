/*
 * Checks the buffer store's capacity, numbering and selection rules, and the playback stepper over
 * it, using small blank buffers. The assertions require buffers to be numbered from 1 in the order
 * they were added. A buffer keeps its number when older ones are dropped, and the selection moves
 * to the newest buffer on each add.
 */
using System;
using Velbebex.GarraRio.Model.Capture;
using Xunit;

namespace GarraRio.Tests.Capture
{
    public class BufferStoreTests
    {
        /// <summary>
        /// One enabled channel of ten zero samples at 1 µs a sample. Every buffer is alike, so the
        /// tests tell them apart only by reference or by Number.
        /// </summary>
        private static CaptureBuffer Buffer() =>
            new CaptureBuffer(new[] { new float[10] }, new[] { new ChannelCaptureSettings { Enabled = true } }, 1e-6, 0, 0, DateTime.Now);

        [Fact]
        public void DropsTheOldestPastMaxBuffers()
        {
            var store = new BufferStore { MaxBuffers = 3 };
            var first = Buffer();
            store.Add(first);
            store.Add(Buffer());
            store.Add(Buffer());
            Assert.Same(first, store[0]);

            store.Add(Buffer());

            Assert.Equal(3, store.Count);
            Assert.DoesNotContain(first, store.ToList());
            // With buffers 1 to 4 added and room for three, buffer 1 is dropped, so the oldest
            // left is buffer 2 and the latest is buffer 4.
            Assert.Equal(2, store[0].Number);
            Assert.Equal(4, store.Latest.Number);
        }

        [Fact]
        public void LoweringMaxBuffersTrimsTheOldest()
        {
            var store = new BufferStore { MaxBuffers = 10 };
            for (int i = 0; i < 5; i++) store.Add(Buffer());
            // Five buffers numbered 1 to 5, trimmed to two, leave buffers 4 and 5. The selection
            // stays on the newest, now at index 1.
            store.MaxBuffers = 2;
            Assert.Equal(2, store.Count);
            Assert.Equal(4, store[0].Number);
            Assert.Equal(1, store.SelectedIndex);
        }

        [Fact]
        public void AddSelectsTheNewestAndSelectionIsClamped()
        {
            var store = new BufferStore();
            store.Add(Buffer());
            store.Add(Buffer());
            Assert.Equal(1, store.SelectedIndex);
            // Out-of-range selections are clamped, not rejected: 99 becomes the last index, 1, and
            // -5 becomes 0.
            store.SelectedIndex = 99;
            Assert.Equal(1, store.SelectedIndex);
            store.SelectedIndex = -5;
            Assert.Equal(0, store.SelectedIndex);
        }

        [Fact]
        public void PlaybackStepsAndStopsAtTheEnd()
        {
            var store = new BufferStore();
            for (int i = 0; i < 3; i++) store.Add(Buffer());
            // The hour-long Period leaves the stepping to the explicit Tick calls below.
            var playback = new BufferPlayback(store) { Period = TimeSpan.FromHours(1) };
            playback.First();
            Assert.Equal(0, store.SelectedIndex);
            playback.Play();
            playback.Tick();
            playback.Tick();
            Assert.Equal(2, store.SelectedIndex);
            // A tick while on the last buffer ends playback.
            playback.Tick();
            Assert.False(playback.IsPlaying);
            playback.Dispose();
        }
    }
}
