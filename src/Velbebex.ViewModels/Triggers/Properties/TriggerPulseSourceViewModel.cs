/*
 * Keeps one choice item per name in Settings.AvailableSources for the types with a time qualifier:
 * pulse width, interval and dropout. Items are rebuilt only when the ordered list of names differs
 * from _sourceNames, the copy kept from the last rebuild. Otherwise the existing items stay and
 * only have Invalidate called on them. The row is visible exactly when HasTimeQualifier holds, the
 * case the analog source view model hides.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Source choice of the time-qualified types (pulse width, interval, dropout).
    /// </summary>
    public class TriggerPulseSourceViewModel : TriggerSettingsViewModelBase
    {
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _sources = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();
        /// <summary>
        /// Starts empty, so the first sync builds items whenever any sources are available.
        /// </summary>
        private string[] _sourceNames = new string[0];

        public TriggerPulseSourceViewModel(TriggerSettings settings = null) : base(settings)
        {
            SyncSources();
        }

        /// <summary>One choice button per available source channel.</summary>
        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> TriggerSources => _sources;

        public bool IsVisible => Settings.HasTimeQualifier;

        protected override void OnSettingsChanged(string propertyName)
        {
            SyncSources();
            base.OnSettingsChanged(propertyName);
            // After the base handler runs on each settings change, every item, kept or new, has
            // Invalidate called on it.
            foreach (SynchronizedChoiceItemViewModelBase item in _sources.ToList())
            {
                item.Invalidate();
            }
        }

        private void SyncSources()
        {
            string[] names = Settings.AvailableSources.ToArray();
            // Order counts. Example: names ["A","B"] against a stored ["B","A"] rebuild every
            // item.
            if (names.SequenceEqual(_sourceNames))
            {
                return;
            }
            _sourceNames = names;
            // The old items are disposed before Clear removes them.
            foreach (SynchronizedChoiceItemViewModelBase item in _sources.ToList())
            {
                item.Dispose();
            }
            _sources.Clear();
            foreach (string name in names)
            {
                _sources.Add(new TriggerSourceItemViewModel(Settings, name));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This class created the items in SyncSources, so it disposes the current set
                // here.
                foreach (SynchronizedChoiceItemViewModelBase item in _sources.ToList())
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
