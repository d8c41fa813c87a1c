using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// The grids of graph views: the main grid (in the main window) and any grid torn off into
    /// its own window. Starts with one scope view. The main grid is added when the host view
    /// first listens, so the host sees it arrive.
    /// </summary>
    public class MainViewportGridViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly ViewportDocking _docking;
        private int _viewCount;

        public MainViewportGridViewModel(CaptureSession session)
        {
            _session = session;
            _docking = new ViewportDocking(this);
            MainGrid = new ViewportGridViewModel();
            AddView(InstrumentKind.Scope);
            ViewportGrids = new GridCollection(this);
        }

        /// <summary>All grids; the first is the main grid.</summary>
        public ObservableCollection<ViewportGridViewModel> ViewportGrids { get; }

        public ViewportGridViewModel MainGrid { get; }

        /// <summary>The graphs of every view in the main grid.</summary>
        public GraphViewModel[] Graphs => MainGrid.Viewports.SelectMany(v => v.MemberHeaders).OfType<GraphMemberHeaderViewModel>().Select(h => h.Graph).ToArray();

        /// <summary>Adds a view of this instrument to the main grid and lays the grid out again.</summary>
        public ViewportViewModel AddView(InstrumentKind instrument)
        {
            _viewCount++;
            // The first view follows the instrument chosen in the Instruments panel; added views keep theirs.
            var graph = new GraphViewModel(_session) { Instrument = _viewCount == 1 ? (InstrumentKind?)null : instrument };
            var header = new GraphMemberHeaderViewModel(new GraphMemberBodyViewModel(graph), instrument + " " + _viewCount);
            var viewport = new ViewportViewModel(header);
            MainGrid.AddViewport(viewport);
            _docking.Track(viewport);
            return viewport;
        }

        /// <summary>Gives each enabled channel its own scope view (showing only that channel) in place of the main grid's views.</summary>
        public void ScopePerChannel()
        {
            int count = _session.Devices.Info?.AnalogChannels.Count ?? 0;
            var enabled = Enumerable.Range(0, count).Where(i => _session.Engine.Channels.GetChannelSettings(i)?.Enabled == true).ToList();
            if (enabled.Count == 0) return;
            var old = MainGrid.Viewports.SelectMany(v => v.MemberHeaders).ToList();
            foreach (int channel in enabled)
            {
                var graph = AddView(InstrumentKind.Scope).MemberHeaders.OfType<GraphMemberHeaderViewModel>().First().Graph;
                for (int i = 0; i < count; i++) graph.SetChannelVisible(i, i == channel);
            }

            foreach (var header in old) header.CloseCommand.Execute(null);
        }

        private void EnsureMainGrid(ObservableCollection<ViewportGridViewModel> grids)
        {
            if (!grids.Contains(MainGrid)) grids.Add(MainGrid);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var g in ViewportGrids) g.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>Adds the main grid when the first listener subscribes.</summary>
        private sealed class GridCollection : ObservableCollection<ViewportGridViewModel>
        {
            private readonly MainViewportGridViewModel _owner;

            public GridCollection(MainViewportGridViewModel owner)
            {
                _owner = owner;
            }

            public override event NotifyCollectionChangedEventHandler CollectionChanged
            {
                add
                {
                    base.CollectionChanged += value;
                    _owner.EnsureMainGrid(this);
                }
                remove => base.CollectionChanged -= value;
            }
        }
    }
}
