using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// How the waveform navigator shows the buffers: thumbnail size and filter, whether capture
    /// times and trigger timestamps are shown, and the range of buffers overlaid on the graph.
    /// </summary>
    public sealed class NavigatorSettings
    {
        private string _thumbnailSize = "Medium";
        private string _filter = "All";
        private bool _captureTimeVisible = true;
        private bool _triggerTimestampVisible;
        private int _overlayLower = 1;
        private int _overlayUpper = int.MaxValue;

        public event EventHandler Changed;

        public string ThumbnailSize { get => _thumbnailSize; set => Set(ref _thumbnailSize, value); }

        /// <summary>Which buffers the navigator shows: "All" or e.g. "MaskFailures".</summary>
        public string Filter { get => _filter; set => Set(ref _filter, value); }

        public bool CaptureTimeVisible { get => _captureTimeVisible; set => Set(ref _captureTimeVisible, value); }

        public bool TriggerTimestampVisible { get => _triggerTimestampVisible; set => Set(ref _triggerTimestampVisible, value); }

        /// <summary>First buffer number overlaid (1-based).</summary>
        public int OverlayLower { get => _overlayLower; set => Set(ref _overlayLower, Math.Max(1, value)); }

        /// <summary>Last buffer number overlaid (1-based); at first the last stored buffer.</summary>
        public int OverlayUpper { get => _overlayUpper; set => Set(ref _overlayUpper, Math.Max(1, value)); }

        private void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
