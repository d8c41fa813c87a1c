/*
 * Tracks a column's sort direction and shows it as a marker after the header title. Toggling moves
 * None or descending to ascending, and ascending to descending.
 */
using Gtk;
using Velbebex.Common.Types.DataPresentation;

namespace GarraRio.GTK.Controls.Table
{
    public class ColumnSortEngine
    {
        private const string ExtraBase = "   ";
        public const string SortDirectionNone = " ◇ ";
        public const string SortDirectionAsc = " ▲ ";
        public const string SortDirectionDsc = " ▼ ";

        private SortDirection _sortDirection = SortDirection.None;

        private readonly TreeViewColumn _column;
        private readonly string _titleBase;

        public ColumnSortEngine(TreeViewColumn column, string titleBase)
        {
            _column = column;
            _titleBase = titleBase;
            // Called directly because the setter skips unchanged values and the field already
            // starts at None, so the header would otherwise keep its plain title.
            OnSortDirectionChanged(SortDirection.None);
        }

        public SortDirection SortDirection
        {
            get { return _sortDirection; }
            private set
            {
                // Only a real change rewrites the header.
                if (_sortDirection != value)
                {
                    _sortDirection = value;
                    OnSortDirectionChanged(value);
                }
            }
        }

        public void ResetSortDirection()
        {
            SortDirection = SortDirection.None;
        }

        public SortDirection ToggleSortDirection()
        {
            // Descending goes back to ascending rather than to None; only ResetSortDirection
            // returns the column to None.
            switch (_sortDirection)
            {
                case SortDirection.None:
                case SortDirection.Dsc:
                    SortDirection = SortDirection.Asc;
                    break;
                case SortDirection.Asc:
                    SortDirection = SortDirection.Dsc;
                    break;
            }
            return _sortDirection;
        }

        private void OnSortDirectionChanged(SortDirection newDirection)
        {
            var suffix = GetSortDirectionDisplay(newDirection);
            // For a base of Name in ascending order, the header becomes three spaces, then Name,
            // then the up-triangle marker with its surrounding spaces.
            _column.Title = ExtraBase + _titleBase + suffix;
        }

        private static string GetSortDirectionDisplay(SortDirection direction)
        {
            switch (direction)
            {
                case SortDirection.Asc: return SortDirectionAsc;
                case SortDirection.Dsc: return SortDirectionDsc;
                default: return SortDirectionNone;
            }
        }
    }
}
