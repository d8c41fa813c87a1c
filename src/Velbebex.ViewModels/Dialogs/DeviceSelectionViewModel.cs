using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The connect-device dialog: lists the devices the driver finds and opens the one chosen,
    /// restarting the capture on it.
    /// </summary>
    public class DeviceSelectionViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly CaptureSession _session;
        private bool _dialogOpen;
        private bool _opening;

        public DeviceSelectionViewModel(CaptureSession session)
        {
            _session = session;
            RefreshCommand = new RelayCommand(Refresh);
            CloseCommand = new RelayCommand(Close);
            Refresh();
        }

        public ObservableCollection<DeviceItemViewModel> DeviceList { get; } = new ObservableCollection<DeviceItemViewModel>();

        /// <summary>True while the dialog is shown; the view closes it when this turns false.</summary>
        public bool DialogOpen
        {
            get => _dialogOpen;
            set => SetProperty(ref _dialogOpen, value);
        }

        /// <summary>True while a device is being opened.</summary>
        public bool Opening
        {
            get => _opening;
            private set => SetProperty(ref _opening, value);
        }

        public ICommand RefreshCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>Closes the dialog (once).</summary>
        public void Close()
        {
            if (!DialogOpen) return;
            DialogOpen = false;
            Lightbox.Close();
        }

        /// <summary>Lists the devices again.</summary>
        public void Refresh()
        {
            var current = _session.Devices.Info?.SerialNumber;
            DeviceList.Clear();
            foreach (var info in _session.Devices.Refresh())
            {
                DeviceList.Add(new DeviceItemViewModel(info, this, info.SerialNumber == current));
            }
        }

        /// <summary>Opens the device of <paramref name="item"/>, then closes the dialog.</summary>
        public void Open(DeviceItemViewModel item)
        {
            Opening = true;
            item.DeviceState = DeviceInstanceState.OpeningInProgress;
            bool wasRunning = _session.Engine.IsRunning;
            _session.Engine.Stop();
            bool ok = _session.Devices.Open(item.SerialNumber);
            foreach (var other in DeviceList.Where(d => d != item))
            {
                other.DeviceState = DeviceInstanceState.SelectedReady;
            }

            item.DeviceState = ok ? DeviceInstanceState.Open : DeviceInstanceState.OpeningFailedWithError;
            if (ok)
            {
                _session.Buffers.Clear();
                if (wasRunning || !_session.Engine.IsRunning) _session.Engine.Start();
            }

            Opening = false;
            if (ok) Close();
        }
    }
}
