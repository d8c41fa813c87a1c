using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>The driver: lists the connected devices and opens one.</summary>
    public interface IDeviceDriver
    {
        IReadOnlyList<ScopeDeviceInfo> EnumerateDevices();

        /// <summary>Opens the device with this serial number; null when there is none.</summary>
        IScopeDevice OpenDevice(string serialNumber);
    }
}
