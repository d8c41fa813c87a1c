using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Controls
{
    /// <summary>
    /// The button view models of one row of an item group; Current is a snapshot that later
    /// changes to the row do not alter.
    /// </summary>
    public sealed class ItemGroupButtonRow
    {
        private IReadOnlyList<ViewModelBase> _current = new ViewModelBase[0];

        public IReadOnlyList<ViewModelBase> Current => _current;

        internal void Set(IEnumerable<ViewModelBase> buttons) => _current = buttons.ToArray();
    }
}
