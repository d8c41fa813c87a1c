using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>An oscilloscope as the capture engine sees it.</summary>
    public interface IScopeDevice
    {
        ScopeDeviceInfo Info { get; }

        bool IsOpen { get; }

        void Open();

        void Close();

        /// <summary>
        /// The demo-signal settings per analog channel when the device is a demo device; empty
        /// for a real device.
        /// </summary>
        IReadOnlyList<DemoSignalSettings> DemoSignals { get; }

        /// <summary>
        /// Routes a signal (volts as a function of device time in seconds), such as the signal
        /// generator's output, into analog channel <paramref name="channel"/> in place of what the
        /// channel would otherwise measure; null removes the route.
        /// </summary>
        void RouteSignal(int channel, Func<double, double> signal);

        /// <summary>
        /// Captures one block: <paramref name="sampleCount"/> samples per analog channel, spaced by
        /// <paramref name="sampleIntervalSeconds"/>, as volts at the device input.
        /// </summary>
        CaptureBlock GetBlock(int sampleCount, double sampleIntervalSeconds, int resolutionBits);
    }
}
