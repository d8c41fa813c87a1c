using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>The start/stop button: shows Running or Stopped and toggles the capture.</summary>
    public class CapturePlaybackToolbarViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public CapturePlaybackToolbarViewModel(CaptureSession session)
        {
            _session = session;
            Toggle = new RelayCommand(() => _session.Engine.Toggle());
            _session.Engine.RunningChanged += OnRunningChanged;
        }

        public bool IsRunning => _session.Engine.IsRunning;

        public ICommand Toggle { get; }

        private void OnRunningChanged(object sender, EventArgs e)
        {
            // Posted, so that it lands after the button's own toggle of the click.
            UiThread.Post(() =>
            {
                if (!IsDisposed) RaisePropertyChanged(nameof(IsRunning));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Engine.RunningChanged -= OnRunningChanged;
            base.Dispose(disposing);
        }
    }
}
