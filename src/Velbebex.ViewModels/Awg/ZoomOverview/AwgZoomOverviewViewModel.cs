/*
 * Assembles the zoom overview window from four child view models. The overview graph and the reset
 * command share the editor model, while area select and pan share the AwgZoomToolState passed in.
 * IsShowing mirrors the model's ZoomOverviewShowing flag. Closing the window clears that flag, so
 * the toolbar Zoom button follows. The children are created and disposed here; the tool state is
 * only passed through and never disposed by this class.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Awg.Toolbar;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>The zoom overview window: overview graph, area select, pan and reset.</summary>
    public class AwgZoomOverviewViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgZoomOverviewViewModel(AwgEditorModel model, AwgZoomToolState tool)
        {
            _model = model;
            ZoomOverviewGraphViewModel = new AwgZoomOverviewGraphViewModel(model);
            AreaSelectViewModel = new AwgAreaSelectViewModel(tool);
            AwgPanViewModel = new AwgPanViewModel(tool);
            AwgResetZoomViewModel = new AwgResetZoomViewModel(model);
            // Closing writes false rather than toggling, so a close always leaves the overview
            // hidden.
            ViewClosed = new RelayCommand(() => _model.ZoomOverviewShowing = false);
            _model.Changed += OnChanged;
        }

        public AwgZoomOverviewGraphViewModel ZoomOverviewGraphViewModel { get; }

        public AwgAreaSelectViewModel AreaSelectViewModel { get; }

        public AwgPanViewModel AwgPanViewModel { get; }

        public AwgResetZoomViewModel AwgResetZoomViewModel { get; }

        public bool IsShowing => _model.ZoomOverviewShowing;

        public ICommand ViewClosed { get; }

        /// <summary>
        /// Raised on every model change so the window's visibility follows the flag however it was
        /// set.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(IsShowing));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes first, then disposes each child so that each can release its own
                // subscriptions.
                _model.Changed -= OnChanged;
                ZoomOverviewGraphViewModel.Dispose();
                AreaSelectViewModel.Dispose();
                AwgPanViewModel.Dispose();
                AwgResetZoomViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
