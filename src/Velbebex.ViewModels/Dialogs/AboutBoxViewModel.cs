using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.WebServices;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.SaveFileProcess;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The about box: the program's version, the device and its firmware, the licence link and
    /// the update check. The update service is a stand-in that always finds the program up to date.
    /// </summary>
    public class AboutBoxViewModel : ViewModelBase, ILightboxViewModel
    {
        private string _updateStatus = string.Empty;

        public AboutBoxViewModel(CaptureSession session)
        {
            var info = session?.Devices.Device != null ? session.Devices.Info : null;
            Connected = info != null;
            DeviceModel = info == null ? string.Empty : (info.ModelNumber + " " + info.Variant).Trim();
            SerialNumber = info?.SerialNumber ?? string.Empty;
            DriverVersion = info?.IsDemo == true ? "Demo driver " + ApplicationVersion : ApplicationVersion;
            FirmwareVersion = info == null ? string.Empty : (info.IsDemo ? "Demo" : "1.0");
            CloseCommand = new RelayCommand(() => Lightboxes.Close(this));
            UpdateCheckCommand = new RelayCommand(CheckForUpdates);
            OpenLicence = new RelayCommand(() => Browser.Open(Browser.LicenceUrl));
        }

        public string ApplicationVersion => typeof(AboutBoxViewModel).Assembly.GetName().Version?.ToString() ?? "0.0.0.0";

        public bool Connected { get; }

        public string DeviceModel { get; }

        public string SerialNumber { get; }

        public string DriverVersion { get; }

        /// <summary>Whether the device's port, calibration, hardware and firmware details are shown: when a device is connected.</summary>
        public bool HasExtendedInfo => Connected;

        public bool IsUSBPort => true;

        public double USBVersion => 3.0;

        public string Port => string.Empty;

        public string CalibrationDate => string.Empty;

        public string HardwareVersion => string.Empty;

        public string FirmwareVersion { get; }

        public string FpgaVersion => string.Empty;

        public string FpgaVersion2 => string.Empty;

        public string FrontPanelFirmwareVersion => string.Empty;

        public bool CheckForUpdatesButtonVisible => true;

        /// <summary>What the last update check found.</summary>
        public string UpdateStatus
        {
            get => _updateStatus;
            private set => SetProperty(ref _updateStatus, value);
        }

        public ICommand CloseCommand { get; }

        public ICommand UpdateCheckCommand { get; }

        /// <summary>Opens the licences in the browser.</summary>
        public ICommand OpenLicence { get; }

        /// <summary>Whether the update check is offered (feature flag UpdateServiceEnabled, on by default).</summary>
        public bool UpdateFeatureAvailable() => FeatureFlag.IsEnabled("UpdateServiceEnabled", true);

        private void CheckForUpdates()
        {
            var latest = UpdateService.LatestVersion();
            UpdateStatus = latest == UpdateService.InstalledVersion ? "The program is up to date." : "Version " + latest + " is available.";
            FileActions.ShowModal(new MessageViewModel(MessageType.Information, UpdateStatus));
        }
    }
}
