using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// Waveform overlay: whether it is on. The range of buffers is the navigator's overlay range
    /// (capture model); <see cref="Select"/> picks the buffers drawn over the graph.
    /// </summary>
    public class WaveformOverlayModel
    {
        private bool _enabled;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsAvailable { get; set; } = true;

        public event EventHandler Changed;

        /// <summary>The stored buffers numbered lower..upper (1-based, either order), when enabled.</summary>
        public IEnumerable<T> Select<T>(IReadOnlyList<T> buffers, int lower, int upper)
        {
            if (!Enabled || buffers == null) return Enumerable.Empty<T>();
            int from = Math.Max(1, Math.Min(lower, upper));
            int to = Math.Min(buffers.Count, Math.Max(lower, upper));
            return Enumerable.Range(from, Math.Max(0, to - from + 1)).Select(i => buffers[i - 1]);
        }
    }
}
