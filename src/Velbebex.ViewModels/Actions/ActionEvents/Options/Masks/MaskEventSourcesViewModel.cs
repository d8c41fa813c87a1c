/*
 * Lets the user pick which mask triggers the action, or "Any", and stores that choice in the
 * action's EventSources. The masks model is taken from the IoC container if it is registered, and
 * the list is rebuilt whenever its Masks collection changes. Each rebuild puts "Any" first,
 * followed by the mask names, and selects the action's first source again, or "Any" when there is
 * none. Selecting "Any" leaves EventSources empty, and selecting a mask leaves exactly that one
 * name in it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.IoC;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;
using Velbebex.GarraRio.Model.Masks;

namespace Velbebex.ViewModels.Actions.ActionEvents.Options.Masks
{
    /// <summary>
    /// Which mask runs the action: one of them, or any (the first entry).
    /// </summary>
    public class MaskEventSourcesViewModel : AutoCompleteListBoxViewModelBase
    {
        /// <summary>
        /// The first list entry; it is never stored in EventSources, where an empty list stands for
        /// it.
        /// </summary>
        public const string Any = "Any";
        private readonly ScopeAction _action;
        private readonly INotifyCollectionChanged _source;

        public MaskEventSourcesViewModel(ScopeAction action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            // When MasksModel isn't registered, _masks and _source stay null, and the list holds
            // only "Any".
            _masks = VelbebexIoC.Default.IsRegistered<MasksModel>() ? VelbebexIoC.Default.Resolve<MasksModel>() : null;
            _source = _masks?.Masks;
            if (_source != null)
            {
                _source.CollectionChanged += OnSourceChanged;
            }
            Refresh();
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            // Sources are cleared on every selection, so this picker keeps at most one name in
            // EventSources.
            _action.EventSources.Clear();
            if (item != null && item.Name != Any)
            {
                _action.EventSources.Add(item.Name);
            }
        }

        /// <summary>
        /// Adding and deleting are both refused, so the entries always mirror the masks that exist.
        /// </summary>
        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        private void Refresh()
        {
            SetItems(new[] { new AutoCompleteListBoxListItem(Any) }.Concat(Names().Select(n => new AutoCompleteListBoxListItem(n))));
            // Only the first stored source is shown; with no source "Any" is selected.
            SelectByName(_action.EventSources.FirstOrDefault() ?? Any);
        }

        private readonly MasksModel _masks;

        private IEnumerable<string> Names() => _masks?.Masks.Select(m => m.Name) ?? Enumerable.Empty<string>();

        /// <summary>
        /// Refreshes on any change to the mask collection, such as an add, remove or reset, and is
        /// ignored after disposal.
        /// </summary>
        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is removed only when a collection was subscribed to in the constructor.
            if (disposing && _source != null)
            {
                _source.CollectionChanged -= OnSourceChanged;
            }
            base.Dispose(disposing);
        }
    }
}
