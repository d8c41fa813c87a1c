/*
 * Supplies cell text and styling for a GTK tree view by mapping each drawn cell back to a row of a
 * separately held source array. Each model row keeps, in column 0, an enumerable of CellConduit
 * entries. TreeCellData picks the entry whose Column equals the view column's position, then reads
 * text and validity from sourceArray at that entry's Row. SetSourceArray should be called with the
 * current rows before rendering; otherwise the empty default makes every lookup return early.
 */
using System;
using System.Collections;
using System.Linq;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Interfaces.Table;
using GarraRio.GTK.Controls.Table;

namespace GarraRio.GTK.SerialDecoding.Table
{
    public class SerialDecodingTablePropertiesResolver : ITablePropertiesResolver
    {
        private readonly Gtk.TreeView treeView;
        private readonly Gtk.CssProvider cssProvider;
        /// <summary>
        /// Starts empty rather than null, so the bounds checks in TreeCellData work before any
        /// SetSourceArray call.
        /// </summary>
        private ITableRow[] sourceArray = Array.Empty<ITableRow>();

        public SerialDecodingTablePropertiesResolver(Gtk.TreeView treeView, Gtk.CssProvider cssProvider)
        {
            this.treeView = treeView;
            this.cssProvider = cssProvider;
        }

        public void SetSourceArray(ITableRow[] sourceArray) => this.sourceArray = sourceArray;

        public void TreeCellData(Gtk.TreeViewColumn column, Gtk.CellRenderer renderer,
                                 Gtk.ITreeModel model, Gtk.TreeIter iter)
        {
            if (renderer is not Gtk.CellRendererText rendererText)
            {
                return;
            }

            if (!rendererText.Visible ||
                !column.Visible)
            {
                rendererText.Text = null;
                return;
            }

            var columnId = GetColumnIndex(column);

            if (model.GetValue(iter, 0) is not IEnumerable values)
            {
                return;
            }

            // Only the first conduit for this position is used. Example: the third visible column
            // has columnId 2 and matches the conduit with Column 2.
            var cellConduit = values.OfType<CellConduit>().FirstOrDefault(q => q.Column == columnId);

            if (cellConduit is null || cellConduit.Row < 0 || this.sourceArray.Length <= cellConduit.Row)
            {
                return;
            }

            var row = this.sourceArray[cellConduit.Row];

            // A column beyond the row's Cells shows empty text instead of throwing.
            if (cellConduit.Column < 0 || row.Cells.Count <= cellConduit.Column)
            {
                rendererText.Text = string.Empty;
            }
            else
            {
                rendererText.Text = row.Cells[cellConduit.Column];
            }

            rendererText.SetPadding(4, 4);

            // Rows whose IsValid is false are drawn insensitive.
            rendererText.Sensitive = row.IsValid;
        }

        public int GetColumnIndex(Gtk.TreeViewColumn column)
        {
            // Returns -1 for a column not in this view.
            return this.treeView.Columns.IndexOf(column);
        }

        public void ApplyStyle(Gtk.Widget widget)
        {
            // The priority 600 matches GTK's application priority, so these rules take precedence
            // over theme rules. A null widget or style context is skipped.
            widget?.StyleContext?.AddProvider(this.cssProvider, 600);
        }
    }
}
