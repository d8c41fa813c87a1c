/*
 * Represents one selectable channel. Its selected state is asked of the owner on each read, and
 * Select runs the owner's action without raising a change itself, so the owner must refresh
 * IsSelected.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>One channel an input can read.</summary>
    public class SerialDecodingDataSourceItemViewModel : ViewModelBase
    {
        private readonly Func<bool> _isSelected;

        public SerialDecodingDataSourceItemViewModel(string name, Func<bool> isSelected, Action select)
        {
            Name = name;
            _isSelected = isSelected;
            Select = new RelayCommand(select);
        }

        public string Name { get; }

        public bool IsSelected => _isSelected();

        public ICommand Select { get; }
    }
}
