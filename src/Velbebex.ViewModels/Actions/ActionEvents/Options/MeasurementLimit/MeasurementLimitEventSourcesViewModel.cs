/*
 * Lets the user pick which measurement triggers a measurement-limit action, or "Any", and keeps
 * the choice in the action's EventSources. The measurements model comes from the IoC container
 * when it is registered, and its Measurements collection is watched so the list is rebuilt on
 * every change. Each entry's text comes from FailureLimitsModel.SourceName applied to a
 * measurement, so the stored source uses the same text. After a rebuild, the action's first source
 * is selected again, falling back to "Any".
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
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit
{
    /// <summary>
    /// Which measurement runs the action: one of them, or any (the first entry).
    /// </summary>
    public class MeasurementLimitEventSourcesViewModel : AutoCompleteListBoxViewModelBase
    {
        /// <summary>
        /// Shown first and never stored: selecting it empties EventSources.
        /// </summary>
        public const string Any = "Any";
        private readonly ScopeAction _action;
        private readonly INotifyCollectionChanged _source;

        public MeasurementLimitEventSourcesViewModel(ScopeAction action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            // Without a registered MeasurementsModel there is nothing to watch, and the list shows
            // only "Any".
            _measurements = VelbebexIoC.Default.IsRegistered<MeasurementsModel>() ? VelbebexIoC.Default.Resolve<MeasurementsModel>() : null;
            _source = _measurements?.Measurements;
            if (_source != null)
            {
                _source.CollectionChanged += OnSourceChanged;
            }
            Refresh();
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            // Clearing before adding keeps at most one source, the selected measurement.
            _action.EventSources.Clear();
            if (item != null && item.Name != Any)
            {
                _action.EventSources.Add(item.Name);
            }
        }

        /// <summary>
        /// The list can't be edited by hand; it follows the measurements only.
        /// </summary>
        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        private void Refresh()
        {
            SetItems(new[] { new AutoCompleteListBoxListItem(Any) }.Concat(Names().Select(n => new AutoCompleteListBoxListItem(n))));
            // When there is no stored source, "Any" is selected.
            SelectByName(_action.EventSources.FirstOrDefault() ?? Any);
        }

        private readonly MeasurementsModel _measurements;

        /// <summary>
        /// A null model yields no names; otherwise each measurement is mapped through SourceName.
        /// </summary>
        private IEnumerable<string> Names() => _measurements?.Measurements.Select(FailureLimitsModel.SourceName) ?? Enumerable.Empty<string>();

        /// <summary>
        /// Runs on every change to the measurements collection and is ignored after disposal.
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
            // Unsubscribes only if the constructor found a collection to watch.
            if (disposing && _source != null)
            {
                _source.CollectionChanged -= OnSourceChanged;
            }
            base.Dispose(disposing);
        }
    }
}
