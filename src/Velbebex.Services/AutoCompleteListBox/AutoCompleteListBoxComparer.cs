using System;

namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// Orders list entries by name: entries starting with the filter text come first, then the
    /// rest alphabetically. With sorting disabled every pair compares equal, keeping the source
    /// order.
    /// </summary>
    public class AutoCompleteListBoxComparer : IAutoCompleteListBoxComparer<AutoCompleteListBoxListItem>
    {
        public bool SortingEnabled { get; set; } = true;

        public string Filter { get; set; }

        public int Compare(AutoCompleteListBoxListItem x, AutoCompleteListBoxListItem y)
        {
            if (!SortingEnabled || ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var nameX = x.Name ?? string.Empty;
            var nameY = y.Name ?? string.Empty;
            if (!string.IsNullOrEmpty(Filter))
            {
                var startsX = nameX.StartsWith(Filter, StringComparison.OrdinalIgnoreCase);
                var startsY = nameY.StartsWith(Filter, StringComparison.OrdinalIgnoreCase);
                if (startsX != startsY) return startsX ? -1 : 1;
            }
            return string.Compare(nameX, nameY, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
