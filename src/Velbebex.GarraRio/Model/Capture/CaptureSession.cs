using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The capture model as one object for the view models: device, timebase, engine, buffer
    /// store, playback, zoom and the render settings. Registered once in the container.
    /// </summary>
    public sealed class CaptureSession : IDisposable
    {
        public CaptureSession(IDeviceDriver driver)
        {
            Devices = new DeviceController(driver);
            Timebase = new TimebaseModel(Devices);
            Buffers = new BufferStore();
            Engine = new CaptureEngine(Devices, Timebase, Buffers);
            Playback = new BufferPlayback(Buffers);
            Zoom = new ZoomState();
            Renderer = new GraphRenderer();
            Navigator = new NavigatorSettings();
        }

        public NavigatorSettings Navigator { get; }

        public DeviceController Devices { get; }

        public TimebaseModel Timebase { get; }

        public BufferStore Buffers { get; }

        public CaptureEngine Engine { get; }

        public BufferPlayback Playback { get; }

        public ZoomState Zoom { get; }

        public GraphRenderer Renderer { get; }

        /// <summary>The demo-signal settings of the current device (empty for a real device).</summary>
        public System.Collections.Generic.IReadOnlyList<DemoSignalSettings> DemoSignals =>
            Devices.Device?.DemoSignals ?? new DemoSignalSettings[0];

        /// <summary>Renders the selected buffer at this size with the current zoom and instrument; the time axis spans the buffer's own duration.</summary>
        public RgbaImage RenderSelected(int width, int height, InstrumentKind? instrument = null, bool[] channelVisible = null)
        {
            var buffer = Buffers.Selected;
            return Renderer.Render(buffer, width, height, Zoom, instrument ?? Timebase.Instrument,
                buffer != null ? buffer.Duration / GraphRenderer.HorizontalDivisions : Timebase.TimePerDivision, channelVisible);
        }

        public void Dispose()
        {
            Engine.Dispose();
            Playback.Dispose();
            Devices.Close();
        }
    }
}
