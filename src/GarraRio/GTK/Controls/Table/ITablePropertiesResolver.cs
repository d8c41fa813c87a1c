/*
 * Contract that maps an array of table rows onto a GTK tree view's cell data, column indices and
 * widget styling.
 */
using Velbebex.Interfaces.Table;

namespace GarraRio.GTK.Controls.Table
{
	public interface ITablePropertiesResolver
	{
		void SetSourceArray(ITableRow[] sourceArray);

		/// <summary>
		/// Its parameters match GTK's per-column cell data callback, so it can be attached to each
		/// column.
		/// </summary>
		void TreeCellData(Gtk.TreeViewColumn column, Gtk.CellRenderer renderer, Gtk.ITreeModel model, Gtk.TreeIter iter);

		int GetColumnIndex(Gtk.TreeViewColumn column);

		void ApplyStyle(Gtk.Widget widget);
	}
}
