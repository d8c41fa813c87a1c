using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Finds the devices through the driver, opens one and holds it as the current device.
    /// Raises <see cref="DeviceChanged"/> when the current device or its state changes.
    /// </summary>
    public sealed class DeviceController
    {
        private readonly IDeviceDriver _driver;
        private IScopeDevice _device;
        private DeviceState _state = DeviceState.NoDevice;
        private IReadOnlyList<ScopeDeviceInfo> _devices = new ScopeDeviceInfo[0];

        public DeviceController(IDeviceDriver driver)
        {
            _driver = driver ?? throw new ArgumentNullException(nameof(driver));
        }

        public event EventHandler DeviceChanged;

        public event EventHandler DevicesListed;

        public IScopeDevice Device => _device;

        public ScopeDeviceInfo Info => _device?.Info;

        public DeviceState State => _state;

        public IReadOnlyList<ScopeDeviceInfo> Devices => _devices;

        /// <summary>Asks the driver again for the connected devices.</summary>
        public IReadOnlyList<ScopeDeviceInfo> Refresh()
        {
            _devices = _driver.EnumerateDevices() ?? new ScopeDeviceInfo[0];
            DevicesListed?.Invoke(this, EventArgs.Empty);
            return _devices;
        }

        /// <summary>Opens the device with this serial number, closing the current one first.</summary>
        public bool Open(string serialNumber)
        {
            Close();
            SetState(DeviceState.Opening);
            var device = _driver.OpenDevice(serialNumber);
            if (device == null)
            {
                SetState(DeviceState.NoDevice);
                return false;
            }

            if (!device.IsOpen)
            {
                device.Open();
            }

            _device = device;
            SetState(DeviceState.Open);
            return true;
        }

        /// <summary>Opens the first device found; false when there is none.</summary>
        public bool OpenFirst()
        {
            var first = (_devices.Count == 0 ? Refresh() : _devices).FirstOrDefault();
            return first != null && Open(first.SerialNumber);
        }

        public void Close()
        {
            if (_device == null)
            {
                return;
            }

            _device.Close();
            _device = null;
            SetState(DeviceState.NoDevice);
        }

        /// <summary>Marks the current device as lost (e.g. unplugged); the capture stops on this.</summary>
        public void ReportLost()
        {
            if (_device != null)
            {
                SetState(DeviceState.Lost);
            }
        }

        /// <summary>Tries to reopen a lost device; true when it is open again.</summary>
        public bool Recover()
        {
            if (_device == null)
            {
                return false;
            }

            SetState(DeviceState.Recovering);
            try
            {
                _device.Close();
                _device.Open();
            }
            catch (Exception)
            {
                SetState(DeviceState.Lost);
                return false;
            }

            SetState(_device.IsOpen ? DeviceState.Open : DeviceState.Lost);
            return _state == DeviceState.Open;
        }

        private void SetState(DeviceState state)
        {
            _state = state;
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
