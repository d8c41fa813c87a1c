/*
 * Represents one viewport as a choice item. The name comes from the viewport's main member, and
 * selection is delegated to the owner's callbacks, so the item stores no selection state of its
 * own.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>One view of the main grid as a choice in "manage graphs": choosing it selects that view.</summary>
    public class ViewportMemberChoiceViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly Func<bool> _isSelected;
        private readonly RelayCommand _select;

        public ViewportMemberChoiceViewModel(ViewportViewModel viewport, Func<bool> isSelected, Action select)
        {
            Viewport = viewport;
            _isSelected = isSelected;
            _select = new RelayCommand(select);
        }

        public ViewportViewModel Viewport { get; }

        /// <summary>
        /// A viewport without a main member shows an empty name.
        /// </summary>
        public override string Name => Viewport.MainMember?.Name ?? "";

        public override bool IsSelected => _isSelected();

        public override bool IsEnabled => true;

        public override ICommand Select => _select;

        /// <summary>
        /// The owner calls this when the selection changes or the list is refreshed; both
        /// properties are computed on read and raise nothing themselves.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(IsSelected));
        }
    }
}
