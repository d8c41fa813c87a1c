/*
 * Toggles the zoom overview through the model's ZoomOverviewShowing flag and mirrors that flag for
 * the button. The flag is always read back from the model, so closing the overview elsewhere also
 * updates the button through Changed.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>The Zoom button: shows or hides the zoom overview.</summary>
    public class AwgZoomOverviewShowingViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgZoomOverviewShowingViewModel(AwgEditorModel model)
        {
            _model = model;
            // Reads the current flag and writes its opposite; the button sees the result only
            // through the model's Changed event.
            ToggleZoomOverviewShowing = new RelayCommand(() => _model.ZoomOverviewShowing = !_model.ZoomOverviewShowing);
            _model.Changed += OnChanged;
        }

        public ICommand ToggleZoomOverviewShowing { get; }

        public bool ZoomOverviewShowing => _model.ZoomOverviewShowing;

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(ZoomOverviewShowing));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
