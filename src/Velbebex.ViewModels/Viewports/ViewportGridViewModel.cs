using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A grid of viewports: columns and rows separated by splitters whose ratios the user drags.
    /// <see cref="Arrange"/> lays the viewports out one per cell in a near-square grid.
    /// </summary>
    public class ViewportGridViewModel : ViewModelBase
    {
        private ViewportViewModel _selectedViewport;
        private int _columns = 1;
        private int _rows = 1;

        public ViewportGridViewModel(bool isUtilityViewportGrid = false)
        {
            IsUtilityViewportGrid = isUtilityViewportGrid;
            CloseGrid = new RelayCommand(() => CloseRequested?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Raised when the grid's window asks to close.</summary>
        public event EventHandler CloseRequested;

        public ObservableCollection<ViewportViewModel> Viewports { get; } = new ObservableCollection<ViewportViewModel>();

        /// <summary>Splitters between columns.</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> HorizontalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        /// <summary>Splitters between rows.</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> VerticalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        public bool IsUtilityViewportGrid { get; }

        public int Columns => _columns;

        public int Rows => _rows;

        /// <summary>The viewport the views options act on (the first one by default).</summary>
        public ViewportViewModel SelectedViewport
        {
            get => _selectedViewport ?? Viewports.FirstOrDefault();
            set => SetProperty(ref _selectedViewport, value);
        }

        public ICommand CloseGrid { get; }

        public void AddViewport(ViewportViewModel viewport)
        {
            Viewports.Add(viewport);
            Arrange();
            SelectedViewport = viewport;
        }

        public void RemoveViewport(ViewportViewModel viewport)
        {
            if (!Viewports.Remove(viewport)) return;
            if (ReferenceEquals(_selectedViewport, viewport)) _selectedViewport = null;
            Arrange();
            RaisePropertyChanged(nameof(SelectedViewport));
            viewport.Dispose();
        }

        /// <summary>One viewport per cell: ceil(√n) columns and as many rows as needed, equal sizes.</summary>
        public void Arrange()
        {
            int n = Math.Max(1, Viewports.Count);
            int columns = (int)Math.Ceiling(Math.Sqrt(n));
            int rows = (int)Math.Ceiling(n / (double)columns);
            SetGrid(columns, rows);
            for (int i = 0; i < Viewports.Count; i++)
            {
                var v = Viewports[i];
                int col = i % columns, row = i / columns;
                v.Location = new Point(col, row);
                // The last viewport stretches over the empty cells of its row.
                int span = i == Viewports.Count - 1 ? columns - col : 1;
                v.Span = new Size(span, 1);
            }
        }

        /// <summary>Puts every splitter back to equal spacing.</summary>
        public void ResetSplitters() => SetGrid(_columns, _rows, true);

        /// <summary>Makes a grid of <paramref name="columns"/> × <paramref name="rows"/> with evenly spaced splitters.</summary>
        public void SetGrid(int columns, int rows, bool force = false)
        {
            columns = Math.Max(1, columns);
            rows = Math.Max(1, rows);
            if (!force && columns == _columns && rows == _rows && HorizontalSplitters.Count == columns - 1 && VerticalSplitters.Count == rows - 1)
            {
                return;
            }

            _columns = columns;
            _rows = rows;
            Rebuild(HorizontalSplitters, columns, true);
            Rebuild(VerticalSplitters, rows, false);
            RaisePropertyChanged(nameof(Columns));
            RaisePropertyChanged(nameof(Rows));
        }

        private void Rebuild(ObservableCollection<ViewportGridSplitterViewModel> splitters, int cells, bool horizontal)
        {
            var old = splitters.ToList();
            // One by one, not Clear(): the grid view reads the removed splitters from each event.
            while (splitters.Count > 0) splitters.RemoveAt(splitters.Count - 1);
            foreach (var s in old) s.Dispose();
            for (int i = 0; i < cells - 1; i++)
            {
                var s = new ViewportGridSplitterViewModel(i, horizontal, (i + 1) / (double)cells);
                s.RatioChanged += (o, e) => UpdateBounds(splitters);
                splitters.Add(s);
            }

            UpdateBounds(splitters);
        }

        /// <summary>Each splitter may move between its neighbours (or the grid edges).</summary>
        private static void UpdateBounds(ObservableCollection<ViewportGridSplitterViewModel> splitters)
        {
            for (int i = 0; i < splitters.Count; i++)
            {
                splitters[i].LowerValue = i == 0 ? 0 : splitters[i - 1].AxisRatioValue;
                splitters[i].UpperValue = i == splitters.Count - 1 ? 1 : splitters[i + 1].AxisRatioValue;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var v in Viewports) v.Dispose();
                foreach (var s in HorizontalSplitters.Concat(VerticalSplitters)) s.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
