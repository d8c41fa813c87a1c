/*
 * Steps through a fixed sequence of validating tabs inside a lightbox, with SelectedTabIndex as
 * the one piece of state that Next, Back and Finish all move or check. Next and Finish ask the
 * current tab to Validate, call its OnCompleted, and then advance or close. Every index change
 * calls OnSelected on the new tab and raises the derived properties and command states again.
 * Close removes the lightbox from LightboxModel only when it is the current one, and then raises
 * Closed. Tab PropertyChanged handlers are attached as tabs arrive and detached on removal and on
 * Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// A lightbox that leads through tabs in order: Back and Next move between them, Next (and
    /// Finish on the last tab) only from a valid tab, Finish and Cancel close it.
    /// </summary>
    public class TabbedLightboxViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly RelayCommand _next;
        private readonly RelayCommand _back;
        private readonly RelayCommand _finish;
        /// <summary>
        /// Kept within 0 to Count-1 by the SelectedTabIndex setter. It is also 0 when there are no
        /// tabs, and then SelectedTab is null.
        /// </summary>
        private int _selectedTabIndex;
        private string _titleResourceString;

        public TabbedLightboxViewModel(string titleResourceString, params ValidatingTabViewModelBase[] tabs)
        {
            _titleResourceString = titleResourceString;
            // A null tabs array gives an empty lightbox, not an exception.
            ViewModels = new ObservableCollection<ValidatingTabViewModelBase>(tabs ?? new ValidatingTabViewModelBase[0]);
            // Tabs added or removed later are hooked or unhooked in OnTabsChanged, so every tab in
            // the collection has exactly one handler.
            ViewModels.CollectionChanged += OnTabsChanged;
            foreach (var tab in ViewModels)
            {
                tab.PropertyChanged += OnTabPropertyChanged;
            }

            // The CanExecute checks read the current state on demand, so RaiseStateChanged and
            // OnTabPropertyChanged must raise CanExecuteChanged whenever the index or validity
            // changes.
            _next = new RelayCommand(Next, () => !IsLastTab && IsSelectedTabValid);
            _back = new RelayCommand(Back, () => _selectedTabIndex > 0);
            _finish = new RelayCommand(Finish, () => IsSelectedTabValid);
            NextCommand = _next;
            BackCommand = _back;
            FinishCommand = _finish;
            CancelCommand = new RelayCommand(Cancel);
            // The index starts at 0 without going through the setter, so the first tab's
            // OnSelected is called here by hand.
            SelectedTab?.OnSelected();
        }

        /// <summary>Raised when the lightbox closes; the argument is true for Finish and false for Cancel.</summary>
        public event Action<bool> Closed;

        public ObservableCollection<ValidatingTabViewModelBase> ViewModels { get; }

        public string TitleResourceString
        {
            get => _titleResourceString;
            set => SetProperty(ref _titleResourceString, value);
        }

        /// <summary>The smallest width of the lightbox; 0 leaves the default.</summary>
        public int GtkMinWidth { get; set; }

        /// <summary>The smallest height of the lightbox; 0 leaves the default.</summary>
        public int GtkMinHeight { get; set; }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                // Clamps to the valid range. With 3 tabs, 5 becomes 2 and -1 becomes 0. With no
                // tabs, Max(0, -1) gives 0.
                value = Math.Max(0, Math.Min(value, Math.Max(0, ViewModels.Count - 1)));
                // SetProperty returns false for an unchanged index, so stepping past the last tab
                // does not call OnSelected again.
                if (SetProperty(ref _selectedTabIndex, value))
                {
                    SelectedTab?.OnSelected();
                    RaiseStateChanged();
                }
            }
        }

        public ValidatingTabViewModelBase SelectedTab =>
            _selectedTabIndex >= 0 && _selectedTabIndex < ViewModels.Count ? ViewModels[_selectedTabIndex] : null;

        /// <summary>
        /// With no tabs, Count-1 is -1, so index 0 counts as the last tab and Next is disabled.
        /// </summary>
        public bool IsLastTab => _selectedTabIndex >= ViewModels.Count - 1;

        /// <summary>
        /// No selected tab counts as valid, so Finish stays enabled on an empty lightbox.
        /// </summary>
        public bool IsSelectedTabValid => SelectedTab?.IsValid ?? true;

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand FinishCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>Whether the lightbox was closed with Finish.</summary>
        public bool Finished { get; private set; }

        protected virtual void OnFinished()
        {
        }

        protected virtual void OnCancelled()
        {
        }

        private void Next()
        {
            var tab = SelectedTab;
            // Validate may change the tab's state even when it fails, so the state is raised again
            // to let the view and commands show the result.
            if (tab == null || !tab.Validate())
            {
                RaiseStateChanged();
                return;
            }

            // The tab completes before the index moves, so its OnCompleted runs before the next
            // tab's OnSelected.
            tab.OnCompleted();
            SelectedTabIndex = _selectedTabIndex + 1;
        }

        private void Back()
        {
            SelectedTabIndex = _selectedTabIndex - 1;
        }

        private void Finish()
        {
            var tab = SelectedTab;
            // Unlike Next, a missing tab does not stop Finish; only a tab that fails validation
            // does.
            if (tab != null && !tab.Validate())
            {
                RaiseStateChanged();
                return;
            }

            tab?.OnCompleted();
            // Finished is set before OnFinished, so an override can already read it as true.
            Finished = true;
            OnFinished();
            Close(true);
        }

        private void Cancel()
        {
            OnCancelled();
            Close(false);
        }

        private void Close(bool finished)
        {
            // Closing only when this lightbox is the current one stops another lightbox that
            // replaced it from being closed. Closed is still raised in either case.
            if (ReferenceEquals(LightboxModel.Instance.Current, this))
            {
                LightboxModel.Instance.Close();
            }
            Closed?.Invoke(finished);
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Either item list may be null, depending on the kind of change, such as Reset; null
            // is treated as empty.
            foreach (var tab in e.OldItems?.OfType<ValidatingTabViewModelBase>() ?? Enumerable.Empty<ValidatingTabViewModelBase>())
            {
                tab.PropertyChanged -= OnTabPropertyChanged;
            }
            foreach (var tab in e.NewItems?.OfType<ValidatingTabViewModelBase>() ?? Enumerable.Empty<ValidatingTabViewModelBase>())
            {
                tab.PropertyChanged += OnTabPropertyChanged;
            }
            // Adding or removing tabs can change IsLastTab and SelectedTab without the index
            // changing.
            RaiseStateChanged();
        }

        private void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes from tabs other than the selected one, and properties other than IsValid,
            // are ignored.
            if (ReferenceEquals(sender, SelectedTab) && e.PropertyName == nameof(ValidatingTabViewModelBase.IsValid))
            {
                // Only the validity and the commands follow: re-raising IsLastTab makes the view ShowAll,
                // and a hidden tab shown by it takes the focus from the entry being typed in.
                RaisePropertyChanged(nameof(IsSelectedTabValid));
                _next.RaiseCanExecuteChanged();
                _finish.RaiseCanExecuteChanged();
            }
        }

        private void RaiseStateChanged()
        {
            // Raises every property derived from the index and the tab list, and all three command
            // states.
            RaisePropertyChanged(nameof(SelectedTab));
            RaisePropertyChanged(nameof(IsLastTab));
            RaisePropertyChanged(nameof(IsSelectedTabValid));
            _next.RaiseCanExecuteChanged();
            _back.RaiseCanExecuteChanged();
            _finish.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching the handlers stops the tabs from keeping this lightbox alive and
                // calling into it after disposal.
                ViewModels.CollectionChanged -= OnTabsChanged;
                foreach (var tab in ViewModels)
                {
                    tab.PropertyChanged -= OnTabPropertyChanged;
                }
            }
            base.Dispose(disposing);
        }
    }
}
