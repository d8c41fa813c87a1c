/*
 * Drives the channel bar's demo signals button. The button is available only when the session's
 * current device reports IsDemo, and its command toggles the demo signals options panel. The panel
 * link reports the open and closed state back, which sets IsPanelOpen on the UI thread. Device
 * changes announce the availability again.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>The "Demo signals" button of the channel bar: shown with a demo device, opens the demo signals panel.</summary>
    public class DemoSignalsGroupViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly PanelLink<DemoSignalsOptionsPanelViewModel> _panel;
        private bool _isPanelOpen;

        public DemoSignalsGroupViewModel(CaptureSession session)
        {
            _session = session;
            // The panel link's callback sets IsPanelOpen through UiThread.Run, so the bound
            // property always changes on the UI thread.
            _panel = new PanelLink<DemoSignalsOptionsPanelViewModel>(open => UiThread.Run(() => IsPanelOpen = open));
            ShowPanel = new RelayCommand(() => _panel.Toggle());
            _session.Devices.DeviceChanged += OnChanged;
        }

        /// <summary>
        /// False when there is no device info, not only when the device is not a demo.
        /// </summary>
        public bool DemoSignalsAvailable => _session.Devices.Info?.IsDemo == true;

        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            set => SetProperty(ref _isPanelOpen, value);
        }

        public ICommand ShowPanel { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (!IsDisposed) RaisePropertyChanged(nameof(DemoSignalsAvailable));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _panel.Dispose();
                _session.Devices.DeviceChanged -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
