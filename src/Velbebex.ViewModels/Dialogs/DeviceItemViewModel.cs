/*
 * One row of the device selection dialog, wrapping a ScopeDeviceInfo and showing its model,
 * variant, serial number and picture. Its OpenDevice command hands the row back to the owning
 * DeviceSelectionViewModel's Open. DeviceState and Enabled are changed from outside, and each
 * change is announced.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>One device found, in the device selection dialog; opening it makes it the current device.</summary>
    public class DeviceItemViewModel : ViewModelBase
    {
        private readonly DeviceSelectionViewModel _owner;
        private DeviceInstanceState _deviceState;
        private bool _enabled = true;

        public DeviceItemViewModel(ScopeDeviceInfo info, DeviceSelectionViewModel owner, bool isOpen)
        {
            Info = info;
            _owner = owner;
            // A device that is already open starts as Open; any other starts as SelectedReady.
            _deviceState = isOpen ? DeviceInstanceState.Open : DeviceInstanceState.SelectedReady;
            OpenDevice = new RelayCommand(() => _owner.Open(this));
        }

        public ScopeDeviceInfo Info { get; }

        public string ModelNumber => Info.ModelNumber;

        public string Variant => Info.Variant;

        public string SerialNumber => Info.SerialNumber;

        public string ImageResourceId => Info.ImageId;

        public bool IsBetaSupportedDevice => false;

        public DeviceInstanceState DeviceState
        {
            get => _deviceState;
            set => SetProperty(ref _deviceState, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public ICommand OpenDevice { get; }
    }
}
