/*
 * Builds the views panel over the main viewport grid and keeps its child editors aimed at the
 * grid's selected viewport. Editors that act on the selection get lambdas that read
 * SelectedViewport or SelectedGraph when they are called, not values captured at construction. The
 * constructor also fills the X-axis, decoder, DeepMeasure and digital rows with source names from
 * container-resolved models. A subscription to the grid's property stream calls OnSelectionChanged
 * whenever SelectedViewport changes, and that method refreshes the children before invalidating
 * the panel.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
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
        /// <summary>
        /// Holds the selection subscription so that Dispose can end it.
        /// </summary>
        private readonly IDisposable _selectionSubscription;

        public ViewportsOptionsPanelViewModel(CaptureSession session, MainViewportGridViewModel grids)
        {
            _grids = grids;
            AddViewportViewModel = new AddViewsViewModel(grids);
            LayoutViewsViewModel = new LayoutViewsViewModel(grids);
            ManageGraphViewModel = new ManageGraphViewModel(grids);
            // A lambda rather than a value, so each call sees the current selection; passing
            // SelectedGraph directly would freeze it to whatever was selected at construction.
            AxisLayoutViewModel = new AxisLayoutViewModel(grids, () => SelectedGraph);
            ViewportNameViewModel = new ViewNameViewModel(() => SelectedViewport?.MainMember);
            ViewportSquareViewModel = new ViewSquareViewModel(() => SelectedViewport);
            ViewportChannelToggleViewModel = new ViewChannelToggleViewModel(session, () => SelectedGraph);
            XAxisToggleViewModel = new XAxisToggleViewModel();
            SerialDecodingToggleViewModel = new SerialDecodingToggleViewModel();
            DeepMeasureToggleViewModel = new DeepMeasureToggleViewModel();
            DigitalToggleViewModel = new DigitalToggleViewModel();
            MaskToggleViewModel = new MaskToggleViewModel(null, () => SelectedGraph);
            // The sources of the other rows: time or a channel (XY) for the X axis, the decoders,
            // DeepMeasure while on, and the digital channels and groups.
            var ioc = VelbebexIoC.Default;
            var channels = ioc.Resolve<ChannelSettingsModel>();
            var deepMeasure = ioc.Resolve<DeepMeasureModel>();
            // The localized "Time" entry always comes first, then the session's analog channels;
            // with channels A and B the list is Time, A, B, and with no device info it is just
            // Time.
            XAxisToggleViewModel.SetSources(new[] { ioc.Resolve<Localizer>().GetString("CommonTerms.Time") }.Concat(session.Devices.Info?.AnalogChannels ?? new string[0]).ToList());
            SerialDecodingToggleViewModel.SetSources(ioc.Resolve<SerialDecodingModel>().Decoders.Select(d => d.Name).ToList());
            // DeepMeasure's Enabled flag is read once here: when enabled, the source list is its
            // single name, and otherwise it is empty.
            DeepMeasureToggleViewModel.SetSources(deepMeasure.Enabled ? new[] { deepMeasure.Name } : new string[0]);
            // Digital pins come first, then digital groups, as a single list of names.
            DigitalToggleViewModel.SetSources(channels.DigitalPins.Select(p => p.Name).Concat(channels.DigitalGroups.Select(g => g.Name)).ToList());
            // The mask row is the only visibility flag this constructor wires to a collection
            // change, so it updates as mask items come and go.
            MaskToggleViewModel.MaskToggleItems.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(MaskToggleIsVisible));
            // Only SelectedViewport changes pass the filter; any other property on the main grid
            // is ignored.
            _selectionSubscription = grids.MainGrid.WhenPropertyChanged
                .Where(p => p == nameof(ViewportGridViewModel.SelectedViewport))
                .Subscribe(_ => OnSelectionChanged());
        }

        public ViewportViewModel SelectedViewport => _grids.MainGrid.SelectedViewport;

        /// <summary>
        /// Takes the first graph member header of the selected viewport; the result is null when no
        /// viewport is selected or the viewport has no graph member.
        /// </summary>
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

        /// <summary>
        /// Each row's flag is true when its toggle list has at least one item, so a row with no
        /// sources stays hidden.
        /// </summary>
        public bool XAxisToggleIsVisible => XAxisToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DecoderToggleIsVisible => SerialDecodingToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DeepMeasureToggleIsVisible => DeepMeasureToggleViewModel.ChannelToggleItems.Count > 0;

        public bool DigitalToggleIsVisible => DigitalToggleViewModel.ChannelToggleItems.Count > 0;

        public bool MaskToggleIsVisible => MaskToggleViewModel.MaskToggleItems.Count > 0;

        private void OnSelectionChanged()
        {
            // The children are refreshed first so that they read the new selection, and only then
            // does Invalidate refresh this panel's own bindings.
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
