using System.Collections.Generic;

namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// Orders the entries of a filterable list; the list sets Filter to the typed text before
    /// each comparison, so the order can depend on it.
    /// </summary>
    public interface IAutoCompleteListBoxComparer<in T> : IComparer<T>
    {
        string Filter { get; set; }
    }
}
