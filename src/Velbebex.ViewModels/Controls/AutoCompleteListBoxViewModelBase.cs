using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.AutoCompleteListBox;

namespace Velbebex.ViewModels.Controls
{
    /// <summary>
    /// State of an auto-complete list box: its entries, the chosen entry, the typed filter text,
    /// and the commands that add the typed text as an entry and delete the chosen entry.
    /// </summary>
    public abstract class AutoCompleteListBoxViewModelBase : ViewModelBase
    {
        private readonly RelayCommand _addListItemCommand;
        private readonly RelayCommand _deleteListItemCommand;
        private AutoCompleteListBoxListItem _selectedItem;
        private string _filterString = string.Empty;

        protected AutoCompleteListBoxViewModelBase()
        {
            _addListItemCommand = new RelayCommand(() => AddItem(FilterString), () => CanAddItem(FilterString));
            _deleteListItemCommand = new RelayCommand(() => DeleteItem(SelectedItem), () => SelectedItem != null && CanDeleteItem(SelectedItem));
        }

        public ObservableCollection<AutoCompleteListBoxListItem> ItemSource { get; } = new ObservableCollection<AutoCompleteListBoxListItem>();

        public AutoCompleteListBoxListItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (!SetProperty(ref _selectedItem, value)) return;
                _deleteListItemCommand.RaiseCanExecuteChanged();
                OnSelectedItemChanged(value);
            }
        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (!SetProperty(ref _filterString, value ?? string.Empty)) return;
                _addListItemCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand AddListItemCommand => _addListItemCommand;

        public ICommand DeleteListItemCommand => _deleteListItemCommand;

        /// <summary>Replaces the entries; the choice is kept when an entry of the same name remains.</summary>
        protected void SetItems(IEnumerable<AutoCompleteListBoxListItem> items)
        {
            var selectedName = SelectedItem?.Name;
            ItemSource.Clear();
            foreach (var item in items) ItemSource.Add(item);
            var reselected = selectedName == null ? null : ItemSource.FirstOrDefault(i => i.Name == selectedName);
            if (!ReferenceEquals(reselected, SelectedItem)) SelectedItem = reselected;
            _addListItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>Chooses the entry of the given name, or nothing if there is none.</summary>
        protected void SelectByName(string name) => SelectedItem = ItemSource.FirstOrDefault(i => i.Name == name);

        /// <summary>Called after the chosen entry changed (also to null).</summary>
        protected virtual void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
        }

        /// <summary>By default a non-empty name that is not an entry yet can be added.</summary>
        protected virtual bool CanAddItem(string name) =>
            !string.IsNullOrWhiteSpace(name) && ItemSource.All(i => !string.Equals(i.Name, name, StringComparison.CurrentCultureIgnoreCase));

        /// <summary>By default adds the name as a new entry and chooses it.</summary>
        protected virtual void AddItem(string name)
        {
            if (!CanAddItem(name)) return;
            var item = new AutoCompleteListBoxListItem(name.Trim());
            ItemSource.Add(item);
            SelectedItem = item;
            _addListItemCommand.RaiseCanExecuteChanged();
        }

        protected virtual bool CanDeleteItem(AutoCompleteListBoxListItem item) => true;

        /// <summary>By default removes the entry and clears the choice.</summary>
        protected virtual void DeleteItem(AutoCompleteListBoxListItem item)
        {
            if (item == null || !CanDeleteItem(item)) return;
            ItemSource.Remove(item);
            if (ReferenceEquals(SelectedItem, item)) SelectedItem = null;
            _addListItemCommand.RaiseCanExecuteChanged();
        }
    }
}
