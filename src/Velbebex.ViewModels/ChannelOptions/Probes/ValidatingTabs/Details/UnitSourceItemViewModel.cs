/*
 * One pick item for the unit list: its selection state comes from a closure over the draft, and
 * its command runs the owner's select action.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// One of the common units offered by the unit picker.
    /// </summary>
    public class UnitSourceItemViewModel : ViewModelBase
    {
        private readonly Func<bool> _isSelected;

        public UnitSourceItemViewModel(string name, Func<bool> isSelected, Action select)
        {
            Name = name;
            _isSelected = isSelected;
            Select = new RelayCommand(select);
        }

        public string Name { get; }

        public bool IsSelected => _isSelected();

        public ICommand Select { get; }

        /// <summary>
        /// IsSelected is computed, so the owner calls this after the unit changes to re-notify
        /// bindings.
        /// </summary>
        public void Refresh() => RaisePropertyChanged(nameof(IsSelected));
    }
}
