using System;
using System.ComponentModel;
using System.Linq;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// Floats and docks the graph members of a <see cref="MainViewportGridViewModel"/>: a member
    /// torn off (its header dragged out) moves into a grid of its own, which the host view shows
    /// in its own window; a member dropped on a viewport's edge glyph moves into a new viewport
    /// before (left, top) or after (right, bottom) that one in the grid's order, and one dropped on
    /// its centre glyph joins it as a tab (the selected tab shows its body); closing a floating
    /// window closes its members.
    /// The last member of the main grid cannot be torn off.
    /// </summary>
    public sealed class ViewportDocking
    {
        private readonly MainViewportGridViewModel _owner;

        public ViewportDocking(MainViewportGridViewModel owner)
        {
            _owner = owner;
        }

        /// <summary>Follows a viewport's members (tear, close) and its docking glyphs.</summary>
        public void Track(ViewportViewModel viewport)
        {
            // Graphs dock beside each other (edge glyphs) or as tabs of one viewport (centre glyph).
            viewport.GlyphShape = GlyphShape.All;
            viewport.DockRequested += OnDockRequested;
            foreach (var header in viewport.MemberHeaders) Track(header);
            RefreshCanTear();
        }

        private void Track(MemberHeaderViewModel header)
        {
            header.PropertyChanged -= OnHeaderPropertyChanged;
            header.PropertyChanged += OnHeaderPropertyChanged;
            header.Closed -= OnHeaderClosed;
            header.Closed += OnHeaderClosed;
            header.Selected -= OnHeaderSelected;
            header.Selected += OnHeaderSelected;
        }

        /// <summary>The main grid keeps at least one member: tearing is off while it holds only one.</summary>
        private void RefreshCanTear()
        {
            var headers = _owner.MainGrid.Viewports.SelectMany(v => v.MemberHeaders).ToList();
            foreach (var header in headers) header.CanTear = headers.Count > 1;
        }

        private void OnHeaderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var header = (MemberHeaderViewModel)sender;
            if (e.PropertyName == nameof(MemberHeaderViewModel.IsFloating) && header.IsFloating)
            {
                Float(header);
            }
        }

        private void Float(MemberHeaderViewModel header)
        {
            if (Detach(header) == null) return;
            var grid = new ViewportGridViewModel();
            grid.CloseRequested += OnFloatingGridCloseRequested;
            var viewport = new ViewportViewModel(header);
            Track(viewport);
            grid.AddViewport(viewport);
            _owner.ViewportGrids.Add(grid);
            RefreshCanTear();
        }

        private void OnDockRequested(object sender, DockingRequest request)
        {
            var target = (ViewportViewModel)sender;
            var header = _owner.ViewportGrids.SelectMany(g => g.Viewports).SelectMany(v => v.MemberHeaders)
                .FirstOrDefault(h => request != null && h.MemberId == request.MemberId);
            if (header == null || target.MemberHeaders.Contains(header)) return;

            header.IsFloating = false;
            Detach(header);
            if (request.Position == DockPosition.Tabbed)
            {
                target.MemberHeaders.Add(header);
                header.SelectCommand.Execute(null);
                RefreshCanTear();
                return;
            }

            var grid = _owner.ViewportGrids.FirstOrDefault(g => g.Viewports.Contains(target)) ?? _owner.MainGrid;
            var index = grid.Viewports.IndexOf(target);
            var before = request.Position == DockPosition.Left || request.Position == DockPosition.Top;
            Insert(grid, new ViewportViewModel(header), index < 0 ? grid.Viewports.Count : before ? index : index + 1);
        }

        /// <summary>Closing a floating window closes its members, as their close buttons do.</summary>
        private void OnFloatingGridCloseRequested(object sender, EventArgs e)
        {
            var grid = (ViewportGridViewModel)sender;
            foreach (var header in grid.Viewports.SelectMany(v => v.MemberHeaders).ToList())
            {
                header.CloseCommand.Execute(null);
            }
        }

        /// <summary>The selected tab of a viewport shows its body; the other tabs hide theirs.</summary>
        private void OnHeaderSelected(object sender, EventArgs e)
        {
            var header = (MemberHeaderViewModel)sender;
            if (Find(header, out var viewport) == null) return;
            foreach (var member in viewport.MemberHeaders)
            {
                member.Body.IsVisible = member.IsVisible && ReferenceEquals(member, header);
                member.IsByTypeSelected = member.IsVisuallySelected = ReferenceEquals(member, header);
            }
        }

        private void OnHeaderClosed(object sender, EventArgs e)
        {
            var header = (MemberHeaderViewModel)sender;
            if (Detach(header) == null) return;
            header.Body.Dispose();
            header.Dispose();
            RefreshCanTear();
        }

        private void Insert(ViewportGridViewModel grid, ViewportViewModel viewport, int index)
        {
            Track(viewport);
            grid.Viewports.Insert(Math.Min(index, grid.Viewports.Count), viewport);
            grid.Arrange();
            grid.SelectedViewport = viewport;
            RefreshCanTear();
        }

        /// <summary>
        /// Takes the member out of its viewport; an emptied viewport leaves its grid, and an
        /// emptied floating grid leaves the grids (its window closes). Returns the grid it was in.
        /// </summary>
        private ViewportGridViewModel Detach(MemberHeaderViewModel header)
        {
            var grid = Find(header, out var viewport);
            if (grid == null) return null;
            viewport.MemberHeaders.Remove(header);
            header.Body.IsVisible = header.IsVisible;
            if (viewport.MemberHeaders.Count > 0 && !viewport.MemberHeaders.Any(m => m.Body.IsVisible))
            {
                viewport.MemberHeaders[0].SelectCommand.Execute(null);
            }

            if (viewport.MemberHeaders.Count == 0)
            {
                viewport.DockRequested -= OnDockRequested;
                grid.RemoveViewport(viewport);
            }

            if (grid.Viewports.Count == 0 && !ReferenceEquals(grid, _owner.MainGrid))
            {
                grid.CloseRequested -= OnFloatingGridCloseRequested;
                _owner.ViewportGrids.Remove(grid);
                grid.Dispose();
            }

            return grid;
        }

        private ViewportGridViewModel Find(MemberHeaderViewModel header, out ViewportViewModel viewport)
        {
            foreach (var grid in _owner.ViewportGrids.Concat(new[] { _owner.MainGrid }))
            {
                viewport = grid.Viewports.FirstOrDefault(v => v.MemberHeaders.Contains(header));
                if (viewport != null) return grid;
            }

            viewport = null;
            return null;
        }
    }
}
