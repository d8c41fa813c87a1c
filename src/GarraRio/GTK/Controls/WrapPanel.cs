/*
 * Lays widgets out left to right in rows that wrap at the panel's allocated width, each row being
 * its own Grid stacked in a main Grid. Row membership lives in _rowMap and left-to-right order in
 * the insertion-ordered _children list. When the panel or a child changes width, ShiftRowsDown
 * pulls widgets from later rows into earlier ones and ShiftRowsUp pushes overflow onward; both
 * rewrite the map first, then move widgets between row grids to match.
 */
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRio.GTK.Controls;

public class WrapPanel : EventBox
{
    private readonly Grid _mainGrid;
    private readonly Dictionary<int, Grid> _rows = new();
    private readonly Dictionary<Widget, int> _rowMap = new();
    /// <summary>
    /// Last width seen per widget, so allocations that leave a widget's width unchanged are
    /// ignored.
    /// </summary>
    private readonly Dictionary<Widget, int> _lastWidthMap = new();
    private readonly IList<Widget> _children = new List<Widget>();
    /// <summary>
    /// Panel width at the previous allocation; it starts at 0, so the first allocation counts as
    /// growth.
    /// </summary>
    private int _lastWidth;

    public WrapPanel() : base()
    {
        _mainGrid = new Grid{};
        var grid = new FixedBox(true, false)
        {
            Valign = Align.Fill,
            Halign = Align.Fill,
            Vexpand = true,
            Hexpand = true
        };
        grid.Add(_mainGrid);
        base.Add(grid);

        ShowAll();
    }

    public void Add(Widget widget)
    {
        if(widget == null)
            return;

        int row = GetRow(widget.AllocatedWidth);
        
        if(!_rows.TryGetValue(row, out Grid? grid))
        {
            grid = new Grid();
            _mainGrid.Attach(grid, 0, row, 1, 1);
            _rows.Add(row, grid);
            grid.Show();
        }

        // The widget goes right of this row's last widget in insertion order, or at the row's end
        // when the row is empty.
        var lastWidget = _children.LastOrDefault(e => _rowMap.TryGetValue(e, out int r) && r == row);
        grid.AttachNextTo(widget, lastWidget, PositionType.Right, 1, 1);

        // A widget may be added only once, because Dictionary.Add throws on a duplicate key.
        _rowMap.Add(widget, row);
        _children.Add(widget);
        widget.SizeAllocated += OnWidget_SizeAllocated;
        _lastWidthMap.Add(widget, widget.AllocatedWidth);
    }

    public void Remove(Widget widget)
    {
        if(widget == null || !_rowMap.TryGetValue(widget, out int row) || !_rows.TryGetValue(row, out Grid? grid))
            return;

        widget.SizeAllocated -= OnWidget_SizeAllocated;
        _rowMap.Remove(widget);
        _children.Remove(widget);
        _lastWidthMap.Remove(widget);
        grid.Remove(widget);

        // If the row is now empty, the whole next row is pulled into it, so the grid below is
        // dropped only when no later row exists.
        ShiftRowsDown(row);

        if(grid.Children.Length < 1)
        {
            _rows.Remove(row);
            _mainGrid.Remove(grid);
            grid.Dispose();
        }
    }

    private int GetRow(int width)
    {
        if(_rows.Count < 1)
            return 0;

        var lastRow = _rows.LastOrDefault();
        if(CanFitOnRow(width, lastRow.Key))
            return lastRow.Key;

        return lastRow.Key + 1;
    }

    private bool CanFitOnRow(int width, int row, Widget? ignore = null)
    {
        // Row widths include left and right margins, but the incoming width does not. Example:
        // panel 300, row widgets 100 with 10 of margin and 80 give 190, so 110 fits and 111 does
        // not. ignore leaves a resized widget out of its own row's total.
        int size = _rowMap.Where(e => e.Value == row && !ReferenceEquals(e.Key, ignore))
                    .Select(e => e.Key)
                    .Sum(e => e.AllocatedWidth + e.MarginLeft + e.MarginRight);

        return (AllocatedWidth - size) >= width;
    }

    private bool CanFitAllChildrenOnRow(int value, int row)
    {
        int size = _rowMap.Where(e => e.Value == row)
            .Select(e => e.Key)
            .Sum(e => e.AllocatedWidth + e.MarginLeft + e.MarginRight);

        // True when taking value pixels off the row lets the rest fit. Example: panel 300, row
        // total 380: value 0 gives false, value 80 gives true.
        return (size - value) <= AllocatedWidth;
    }

    private void OnWidget_SizeAllocated(object sender, SizeAllocatedArgs args)
    {
        if(sender is not Widget widget || !_rowMap.TryGetValue(widget, out int row))
            return;

        if(!_lastWidthMap.TryGetValue(widget, out int lastWidth))
            return;

        if(!_rows.TryGetValue(row, out Grid? grid))
            return;

        int newWidth = widget.AllocatedWidth;

        if (newWidth < 2 || lastWidth == newWidth)
            return;

        _lastWidthMap[widget] = newWidth;

        // If the widget still fits beside its row-mates, there may be room to pull widgets up from
        // the next row; otherwise trailing widgets are pushed onward.
        if(CanFitOnRow(widget.AllocatedWidth, row, widget))
        {
            ShiftRowsDown(row);
            return;
        }
        
        ShiftRowsUp(row);
        return;
    }

    private void ShiftRowsDown(int row)
    {
        bool move = false;
        while(_rows.TryGetValue(row, out Grid? currentRow) && _rows.TryGetValue(row + 1, out Grid? nextRow))
        {
            int size = 0;
            // Candidates are the next row's widgets in insertion order, taken while their summed
            // widths (no margins) fit on this row; an empty row takes them all.
            var widgetsToMove = _children.Where(w => _rowMap.TryGetValue(w, out int r) && r == row + 1)
                .TakeWhile(w => {
                    size += w.AllocatedWidth;
                    return _rowMap.Count(kv => kv.Value == row) < 1 || CanFitOnRow(size, row);
                }).ToArray();
            
            if(widgetsToMove.Length < 1)
            {
                row++;
                continue;
            }

            foreach(var widget in widgetsToMove)
            {
                _rowMap[widget] = row;

                // Once the next row is emptied, its key is dropped and every higher row is
                // renumbered down by one, keeping row keys contiguous.
                if(_rowMap.Count(kv => kv.Value == row + 1) < 1)
                {
                    _rows.Remove(row + 1);
                    DecrementRowKeys(row + 2);
                }
            }

            move = true;
            row++;
        }

        if(!move)
            return;

        // For each row grid, widgets the map now puts elsewhere are detached, and newcomers are
        // attached right of the row's last widget already in it.
        foreach(var orderedGrid in _rows.Reverse())
        {
            var currentRow = orderedGrid.Key;
            var grid = orderedGrid.Value;
            var childrenToRemove = _children
                .Where(w => grid.Children.Contains(w) && _rowMap.TryGetValue(w, out int r) && r != currentRow)
                .ToArray();

            var childrenToAdd = _children
                .Where(w => !grid.Children.Contains(w) && _rowMap.TryGetValue(w, out int r) && r == currentRow)
                .ToArray();

            foreach(var w in childrenToRemove)
                grid.Remove(w);
            
            foreach(var w in childrenToAdd)
            {
                WidgetExtensions.SafeRemove(w);
                var last = _children.LastOrDefault(e => grid.Children.Contains(e) && _rowMap.TryGetValue(e, out int r) && r == currentRow && !e.Equals(w));
                grid.AttachNextTo(w, last, PositionType.Right, 1, 1);
            }
        }

        foreach(var grid in _mainGrid.Children.OfType<Grid>().Where(e => !_rows.ContainsValue(e)))
        {
            _mainGrid.Remove(grid);
            grid.Dispose();
        }
    }

    private void ShiftRowsUp(int row)
    {
        bool move = false;
        while(_rows.TryGetValue(row, out Grid? nowRow))
        {
            // A row with one widget is never split, so a lone widget wider than the panel stays
            // put.
            if (_rowMap.Count(kv => kv.Value == row) < 2)
            {
                row++;
                continue;
            }

            int size = 0;
            // Takes the row's widgets from the end while the row still overflows without them.
            // Example: panel 300, widgets 120, 100 and 90 totalling 310: 90 is taken (310 > 300),
            // then 100 is not (220 fits).
            var childrenToMove = _children.Where(w => _rowMap.TryGetValue(w, out int r) && r == row)
                .Reverse()
                .TakeWhile(w => {
                    bool fits = !CanFitAllChildrenOnRow(size, row);
                    size += w.AllocatedWidth;
                    return fits;
                }).ToArray();
            
            if(childrenToMove.Length < 1)
            {
                row++;
                continue;
            }

            foreach(var child in childrenToMove)
            {
                if (_rowMap.Count(kv => kv.Value == row) < 2)
                    break;

                _rowMap[child] = row + 1;
                if (!_rows.TryGetValue(row + 1, out Grid? nextRow))
                {
                    nextRow =  new Grid();
                    _rows.Add(row + 1, nextRow);
                    nextRow.Show();
                }
            }
            
            move = true;
            row++;
        }

        if(!move)
            return;

        // Newcomers are placed left of the row's first widget, in reversed order, which keeps
        // insertion order: with B and C joining a row holding D and E, C goes before D, then B
        // before C.
        foreach(var pair in _rows)
        {
            var currentRow = pair.Key;
            var grid = pair.Value;
            if(!_mainGrid.Children.Contains(grid))
                _mainGrid.Attach(grid, 0, currentRow, 1, 1);
            var childrenToRemove = _children
                .Where(w => grid.Children.Contains(w) && _rowMap.TryGetValue(w, out int r) && r != currentRow)
                .ToArray();

            var childrenToAdd = _children
                .Where(w => !grid.Children.Contains(w) && _rowMap.TryGetValue(w, out int r) && r == currentRow)
                .Reverse()
                .ToArray();

            foreach(var w in childrenToRemove)
                grid.Remove(w);
            
            foreach(var w in childrenToAdd)
            {
                WidgetExtensions.SafeRemove(w);
                var last = _children.FirstOrDefault(e => grid.Children.Contains(e) && _rowMap.TryGetValue(e, out int r) && r == currentRow && !e.Equals(w));
                grid.AttachNextTo(w, last, PositionType.Left, 1, 1);
            }
        }
    }

    private void DecrementRowKeys(int row)
    {
        // Precondition: key current - 1 must be free in _rows, or Add throws, which is why
        // ShiftRowsDown removes it first. Each grid and its widgets' map entries move down one
        // key, and the grid is reattached one row up.
        int current = row;
        while(_rows.TryGetValue(current, out Grid? grid))
        {
            _rows.Remove(current);
            _rows.Add(current - 1, grid);
            foreach(var w in _rowMap.Where(kv => kv.Value == current).Select(kv => kv.Key).ToArray())
                _rowMap[w] = current - 1;
            _mainGrid.Remove(grid);
            _mainGrid.Attach(grid, 0, current - 1, 1, 1);
            current++;
        }
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        base.OnSizeAllocated(allocation);
        int width = allocation.Width;
        if (_lastWidth != width)
        {
            bool grow = width >= _lastWidth;
            _lastWidth = allocation.Width;

            if (grow)
                ShiftRowsDown(0);
            else
                ShiftRowsUp(0);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribes from each tracked widget, so its later resizes no longer call into this
            // panel.
            var keys = _rowMap.Keys;
            foreach (var key in keys)
            {
                key.SizeAllocated -= OnWidget_SizeAllocated;
            }
        }
        base.Dispose(disposing);
    }
}
