using System;
using System.Linq;
using System.Reactive.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The views panel: add views, lay them out, pick the view to edit, name it, make it square,
    /// and choose the sources it shows. Acts on the main grid's selected view.
    /// </summary>
    public class ViewportsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly MainViewportGridViewModel _grids;
        private readonly IDisposable _selectionSubscription;

        public ViewportsOptionsPanelViewModel(CaptureSession session, MainViewportGridViewModel grids)
        {
            _grids = grids;
            AddViewportViewModel = new AddViewsViewModel(grids);
            LayoutViewsViewModel = new LayoutViewsViewModel(grids);
            ManageGraphViewModel = new ManageGraphViewModel(grids);
            AxisLayoutViewModel = new AxisLayoutViewModel(grids);
            ViewportNameViewModel = new ViewNameViewModel(() => SelectedViewport?.MainMember);
            ViewportSquareViewModel = new ViewSquareViewModel(() => SelectedViewport);
            ViewportChannelToggleViewModel = new ViewChannelToggleViewModel(session, () => SelectedGraph);
            XAxisToggleViewModel = new XAxisToggleViewModel();
            SerialDecodingToggleViewModel = new SerialDecodingToggleViewModel();
            DeepMeasureToggleViewModel = new DeepMeasureToggleViewModel();
            DigitalToggleViewModel = new DigitalToggleViewModel();
            MaskToggleViewModel = new MaskToggleViewModel(null, () => SelectedGraph);
            MaskToggleViewModel.MaskToggleItems.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(MaskToggleIsVisible));
            _selectionSubscription = grids.MainGrid.WhenPropertyChanged
                .Where(p => p == nameof(ViewportGridViewModel.SelectedViewport))
                .Subscribe(_ => OnSelectionChanged());
        }

        public ViewportViewModel SelectedViewport => _grids.MainGrid.SelectedViewport;

        public GraphViewModel SelectedGraph => (SelectedViewport?.MemberHeaders.OfType<GraphMemberHeaderViewModel>().FirstOrDefault())?.Graph;

        public AddViewsViewModel AddViewportViewModel { get; }

        public LayoutViewsViewModel LayoutViewsViewModel { get; }

        public ManageGraphViewModel ManageGraphViewModel { get; }

        public AxisLayoutViewModel AxisLayoutViewModel { get; }

        public ViewNameViewModel ViewportNameViewModel { get; }

        public ViewSquareViewModel ViewportSquareViewModel { get; }

        public ViewChannelToggleViewModel ViewportChannelToggleViewModel { get; }

        public XAxisToggleViewModel XAxisToggleViewModel { get; }

        public SerialDecodingToggleViewModel SerialDecodingToggleViewModel { get; }

        public DeepMeasureToggleViewModel DeepMeasureToggleViewModel { get; }

        public DigitalToggleViewModel DigitalToggleViewModel { get; }

        public MaskToggleViewModel MaskToggleViewModel { get; }

        public bool XAxisToggleIsVisible => XAxisToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DecoderToggleIsVisible => SerialDecodingToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DeepMeasureToggleIsVisible => DeepMeasureToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DigitalToggleIsVisible => DigitalToggleViewModel.ChannelToggleItems.Count > 0;

        public bool MaskToggleIsVisible => MaskToggleViewModel.MaskToggleItems.Count > 0;

        private void OnSelectionChanged()
        {
            ViewportNameViewModel.Refresh();
            ViewportChannelToggleViewModel.Refresh();
            MaskToggleViewModel.Refresh();
            ViewportSquareViewModel.Invalidate();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _selectionSubscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
