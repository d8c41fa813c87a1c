using System.Collections.Generic;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Controls
{
    /// <summary>
    /// A row of up to three buttons; one of them can expand the row to show a grid of collapsible
    /// child buttons below it.
    /// </summary>
    public abstract class ItemGroupRowViewModelBase : ViewModelBase
    {
        private readonly ItemGroupButtonRow _buttonRow = new ItemGroupButtonRow();
        private bool _expanded;

        /// <summary>The buttons of the row itself.</summary>
        public ItemGroupButtonRow ButtonRowViewModels => _buttonRow;

        /// <summary>The child buttons shown below the row while it is expanded.</summary>
        public abstract ISynchronizedCollection<ViewModelBase> CollapsibleViewModels { get; }

        /// <summary>Index in the row of the button that is expanded, or -1.</summary>
        public abstract int IndexOfExpandedButton { get; }

        public bool Expanded
        {
            get => _expanded;
            protected set => SetProperty(ref _expanded, value);
        }

        protected void SetButtonRow(IEnumerable<ViewModelBase> buttons)
        {
            _buttonRow.Set(buttons);
            RaisePropertyChanged(nameof(ButtonRowViewModels));
        }
    }
}
