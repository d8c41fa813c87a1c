/*
 * Wraps one GTK TreeViewColumn built from a table column model. It sets the header text, cell
 * alignment and visibility, and routes cell rendering to the resolver's data callback. When a
 * model is given, it also makes the header clickable and hands the sort-marker state to a
 * ColumnSortEngine. Visibility then follows the model's EnabledChanged event until Dispose
 * detaches the handler and disposes the GTK column.
 */
using System;
using Gtk;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;

namespace GarraRio.GTK.Controls.Table
{
    public class ColumnDescriptor: IDisposable
    {
        private readonly ITableColumn _column;
        private readonly ColumnSortEngine _sortEngine;
        private readonly string _title;
        private readonly TreeViewColumn _treeViewColumn;

        public event EventHandler Clicked
        {
            add { Column.Clicked += value; }
            remove { Column.Clicked -= value; }
        }

        public ColumnDescriptor(ITableColumn tableColumn, ITablePropertiesResolver resolver)
        {
            _column = tableColumn;
            // With no model the title is empty, and the column stays visible, unclickable and
            // without a sort engine.
            _title = _column?.DisplayName ?? string.Empty;
            var renderText = new CellRendererText();
            _treeViewColumn = new TreeViewColumn(Title, renderText)
                               {
                                   Resizable = true,
                                   Sizing = TreeViewColumnSizing.Fixed,
                                   MinWidth = 10,
                                   Visible = _column?.EnabledDescriptor.IsEnabled ?? true
                               };

            Column.SetCellDataFunc(renderText, resolver.TreeCellData);

            if (_column != null)
            {
                Column.Clickable = true;
                // The engine rewrites the GTK header at once, so the shown header gains leading
                // spaces and a sort marker while Title keeps the bare display name.
                _sortEngine = new ColumnSortEngine(Column, Title);
                _column.EnabledDescriptor.EnabledChanged += EnabledChanged;
            }
            // Left maps to Pango Left with Xalign 0.0, Right maps to Pango Right with 1.0, and any
            // other value, including a missing model, maps to center with 0.5.
            var textAlignment = tableColumn?.Alignment ?? TextAlignment.Center;
            renderText.Alignment = GetAlignment(textAlignment);
            renderText.Xalign = GetTextAlignment(textAlignment);
        }

        private void EnabledChanged(bool enabled)
        {
            Column.Visible = enabled;
        }

        public string Title { get { return _title; } }

        public TreeViewColumn Column { get { return _treeViewColumn; } }

        public void ResetSortDirection()
        {
            _sortEngine?.ResetSortDirection();
        }

        public SortDirection ToggleSortDirection()
        {
            // Without a sort engine this reports None and changes nothing.
            return _sortEngine?.ToggleSortDirection() ?? SortDirection.None;
        }

        private static Pango.Alignment GetAlignment(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Left: return Pango.Alignment.Left;
                case TextAlignment.Right: return Pango.Alignment.Right;
                default: return Pango.Alignment.Center;
            }
        }

        private static float GetTextAlignment(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Left: return 0.0f;
                case TextAlignment.Right: return 1.0f;
                default: return 0.5f;
            }
        }

        public void Dispose()
        {
            if (_column != null)
            {
                _column.EnabledDescriptor.EnabledChanged -= EnabledChanged;
            }
            Column.Dispose();
        }
    }
}
