using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// The content of the program's own waveform file (.grdata): the capture settings, the
    /// buffers, the vehicle details, the notes and the text annotations of the graph. A settings
    /// file (.grsettings) holds the same without buffers.
    /// </summary>
    public sealed class WaveformFile
    {
        /// <summary>The capture settings by name (e.g. "TimePerDivision"), as invariant text.</summary>
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public List<CaptureBuffer> Buffers { get; } = new List<CaptureBuffer>();

        public VehicleDetailsData VehicleDetails { get; set; } = new VehicleDetailsData();

        public string Notes { get; set; } = string.Empty;

        public List<TextAnnotationData> Annotations { get; } = new List<TextAnnotationData>();
    }
}
