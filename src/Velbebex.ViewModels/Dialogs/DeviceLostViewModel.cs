using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Shown when the device is lost: names the device and follows the recovery (waiting,
    /// reopening, done or failed). Cancel gives up and closes the device.
    /// </summary>
    public class DeviceLostViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly CaptureSession _session;
        private DeviceRecoveryStage _recoveryStage = DeviceRecoveryStage.DeviceLost;
        private bool _isOpen = true;

        public DeviceLostViewModel(CaptureSession session)
        {
            _session = session;
            var info = session.Devices.Info;
            Variant = info?.Variant ?? "";
            Serial = info?.SerialNumber ?? "";
            ImageId = info?.ImageId ?? "";
            Cancel = new RelayCommand(() =>
            {
                RecoveryStage = DeviceRecoveryStage.Cancelled;
                IsOpen = false;
                _session.Devices.Close();
            });
        }

        public string Variant { get; }

        public string Serial { get; }

        public string ImageId { get; }

        public DeviceRecoveryStage RecoveryStage
        {
            get => _recoveryStage;
            set => SetProperty(ref _recoveryStage, value);
        }

        /// <summary>False once the dialog should close.</summary>
        public bool IsOpen
        {
            get => _isOpen;
            private set
            {
                if (SetProperty(ref _isOpen, value) && !value) Lightbox.Close();
            }
        }

        public ICommand Cancel { get; }

        /// <summary>Tries to reopen the device, stepping <see cref="RecoveryStage"/> as it goes; restarts the capture when it works.</summary>
        public Task RecoverAsync()
        {
            RecoveryStage = DeviceRecoveryStage.WaitingForReconnect;
            return Task.Run(() =>
            {
                UiThread.Run(() => RecoveryStage = DeviceRecoveryStage.RecoveryStarted);
                bool ok = _session.Devices.Recover();
                UiThread.Run(() =>
                {
                    RecoveryStage = ok ? DeviceRecoveryStage.OpenSucessful : DeviceRecoveryStage.RecoveryFailed;
                    if (ok)
                    {
                        _session.Engine.Start();
                        IsOpen = false;
                    }
                });
            });
        }
    }
}
