/*
 * Top-level view model of the waveform editor. It builds the toolbar, options panel, graph and
 * zoom overview over one AwgEditorModel, so every edit goes through the same model.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.Toolbar;
using Velbebex.ViewModels.Awg.ZoomOverview;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>The arbitrary waveform editor: toolbar, options panel, graph and zoom overview.</summary>
    public class AwgViewModel : ViewModelBase
    {
        public AwgViewModel(AwgEditorModel model, CaptureSession session)
        {
            Model = model;
            // One tool-state instance is handed to both the graph and the zoom overview, so both
            // read the same pan or select choice.
            var tool = new AwgZoomToolState();
            AwgToolBar = new AwgToolBarViewModel(model);
            AwgOptionsPanel = new AwgOptionsPanelViewModel(model, session);
            AwgGraph = new AwgGraphViewModel(model, tool);
            AwgZoomOverview = new AwgZoomOverviewViewModel(model, tool);
        }

        public AwgEditorModel Model { get; }

        public AwgToolBarViewModel AwgToolBar { get; }

        public AwgOptionsPanelViewModel AwgOptionsPanel { get; }

        public AwgGraphViewModel AwgGraph { get; }

        public AwgZoomOverviewViewModel AwgZoomOverview { get; }
    }
}
