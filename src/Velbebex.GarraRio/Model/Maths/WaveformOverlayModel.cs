using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>Waveform overlay: whether it is on and which stored buffers are drawn over the graph.</summary>
    public class WaveformOverlayModel
    {
        public bool Enabled { get; set; }
        public bool IsAvailable { get; set; } = true;
        public int FirstBuffer { get; set; } = 1;
        public int LastBuffer { get; set; } = 1;

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The stored buffers (1-based numbers) in the chosen range, as drawn when enabled.</summary>
        public IEnumerable<T> Select<T>(IReadOnlyList<T> buffers)
        {
            if (!Enabled || buffers == null) return Enumerable.Empty<T>();
            int from = Math.Max(1, Math.Min(FirstBuffer, LastBuffer));
            int to = Math.Min(buffers.Count, Math.Max(FirstBuffer, LastBuffer));
            return Enumerable.Range(from, Math.Max(0, to - from + 1)).Select(i => buffers[i - 1]);
        }
    }
}
