/*
 * Backs the buffer navigation item on the toolbar. It shows the selected buffer as "n of N", steps
 * through stored buffers through the playback controller and toggles the waveform navigator panel.
 * Buffer, device and run-state changes each trigger one UI-thread refresh of every displayed
 * property. Opening or closing the panel, as reported by PanelLink, also sets IsPanelOpen and puts
 * the navigator thumbnails in the utility viewport grid into the same state.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>"n of N" of the captured buffers, with step buttons; a click opens the waveform navigator panel.</summary>
    public class WaveformBufferToolbarViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly PanelLink<WaveformNavigatorOptionsPanelViewModel> _panel;
        private bool _isPanelOpen;

        public WaveformBufferToolbarViewModel(CaptureSession session)
        {
            _session = session;
            Previous = new RelayCommand(() => _session.Playback.Previous());
            Next = new RelayCommand(() => _session.Playback.Next());
            // PanelLink reports the open or closed state through this callback, which moves to the
            // UI thread before it touches properties or the grid.
            _panel = new PanelLink<WaveformNavigatorOptionsPanelViewModel>(open => UiThread.Run(() => OnPanelOpenChanged(open)));
            ShowPanel = new RelayCommand(() => _panel.Toggle());
            _session.Buffers.Changed += OnChanged;
            _session.Devices.DeviceChanged += OnChanged;
            _session.Engine.RunningChanged += OnChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public ICommand ShowPanel { get; }

        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            set => SetProperty(ref _isPanelOpen, value);
        }

        /// <summary>The navigator's thumbnails show while its panel is open.</summary>
        private void OnPanelOpenChanged(bool open)
        {
            IsPanelOpen = open;
            var grid = VelbebexIoC.Default.Resolve<UtilityViewportGridViewModel>();
            // Comparing first means a repeated report of the same state leaves the navigator as it
            // is instead of flipping it.
            if (grid.IsNavigatorShown != open) grid.ToggleNavigator();
        }

        /// <summary>1-based number of the selected buffer, as text.</summary>
        public string CurrentIndex => (_session.Buffers.SelectedIndex + 1).ToString();

        /// <summary>Number of stored buffers.</summary>
        public int NumberElements => _session.Buffers.Count;

        /// <summary>
        /// Stepping is offered only with at least two buffers and the engine stopped; a single
        /// buffer or a running capture makes this false.
        /// </summary>
        public bool IsAvailable => _session.Buffers.Count > 1 && !_session.Engine.IsRunning;

        public bool Visible => _session.Devices.Device != null;

        private void OnChanged(object sender, EventArgs e)
        {
            // IsDisposed is checked inside the queued action because Dispose can run between the
            // event and the UI-thread callback.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(CurrentIndex));
                RaisePropertyChanged(nameof(NumberElements));
                RaisePropertyChanged(nameof(IsAvailable));
                RaisePropertyChanged(nameof(Visible));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _panel.Dispose();
                _session.Buffers.Changed -= OnChanged;
                _session.Devices.DeviceChanged -= OnChanged;
                _session.Engine.RunningChanged -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
