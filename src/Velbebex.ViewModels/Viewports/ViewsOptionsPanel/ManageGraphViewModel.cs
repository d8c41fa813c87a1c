/*
 * Mirrors the main grid's viewports as a list of choice items, one per viewport, whose selection
 * reads and writes the grid's SelectedViewport. The list is rebuilt when viewports are added or
 * removed and when a member header reports a Name change. A change of the selected viewport only
 * makes the existing items re-raise their properties, through the nested observer. Rebuild also
 * keeps a single handler on every member header.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>The views of the main grid as choices; choosing one makes it the selected view.</summary>
    public class ManageGraphViewModel : ViewModelBase
    {
        private readonly MainViewportGridViewModel _grids;
        private readonly SynchronizedCollection<ViewportMemberChoiceViewModel> _members = new SynchronizedCollection<ViewportMemberChoiceViewModel>();

        public ManageGraphViewModel(MainViewportGridViewModel grids)
        {
            _grids = grids;
            _grids.MainGrid.Viewports.CollectionChanged += OnViewportsChanged;
            // The observer receives the names of changed grid properties and reacts only to
            // SelectedViewport.
            _grids.MainGrid.WhenPropertyChanged.Subscribe(new SelectionObserver(this));
            Rebuild();
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ViewportMembers => _members;

        private void OnViewportsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void OnMemberChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename needs new items; other header property changes are ignored.
            if (e.PropertyName == nameof(MemberHeaderViewModel.Name)) Rebuild();
        }

        /// <summary>The choices again, on add/remove and on a rename of a view.</summary>
        private void Rebuild()
        {
            var grid = _grids.MainGrid;
            foreach (var member in grid.Viewports.SelectMany(v => v.MemberHeaders))
            {
                // Removing before adding keeps exactly one handler per header, even when a header
                // survives several rebuilds.
                member.PropertyChanged -= OnMemberChanged;
                member.PropertyChanged += OnMemberChanged;
            }

            // Each item captures its own viewport v, so both its selection test and its select
            // action are tied to that viewport.
            _members.Reset(grid.Viewports.Select(v => new ViewportMemberChoiceViewModel(v,
                () => ReferenceEquals(grid.SelectedViewport, v),
                () => grid.SelectedViewport = v)).ToList());
        }

        private void RefreshSelection()
        {
            // A selection change does not rebuild the list; each item re-raises Name and
            // IsSelected so bound views evaluate them again.
            foreach (var m in _members) m.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _grids.MainGrid.Viewports.CollectionChanged -= OnViewportsChanged;
                foreach (var member in _grids.MainGrid.Viewports.SelectMany(v => v.MemberHeaders)) member.PropertyChanged -= OnMemberChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes grid property-change names on to the owner; errors and completion are ignored.
        /// </summary>
        private sealed class SelectionObserver : IObserver<string>
        {
            private readonly ManageGraphViewModel _owner;

            public SelectionObserver(ManageGraphViewModel owner) => _owner = owner;

            public void OnNext(string name)
            {
                if (name == nameof(ViewportGridViewModel.SelectedViewport)) _owner.RefreshSelection();
            }

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }
    }
}
