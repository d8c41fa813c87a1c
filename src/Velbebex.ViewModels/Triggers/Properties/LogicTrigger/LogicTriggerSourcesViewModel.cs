/*
 * Keeps one LogicTriggerSourceItemViewModel for each entry in Settings.LogicSources and offers a
 * Remove command for the source being edited. The item list is rebuilt only when the sequence of
 * source names changes, so ordinary settings changes keep the existing items. Remove does not
 * delete the source from LogicSources. It clears the source's Included flag through
 * SetLogicSourceIncluded, which drops it from the list of included sources.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// Adding sources (one toggle per channel) and removing the edited one.
    /// </summary>
    public class LogicTriggerSourcesViewModel : TriggerSettingsViewModelBase
    {
        public LogicTriggerSourcesViewModel(TriggerSettings settings = null) : base(settings)
        {
            SyncItems();
            Remove = new RelayCommand(() =>
            {
                // The selection is read when the command runs, not when it is built, so Remove
                // acts on whichever source is being edited at that moment. With nothing selected
                // it does nothing.
                LogicTriggerSource selected = Settings.SelectedLogicSourceItem;
                if (selected != null)
                {
                    Settings.SetLogicSourceIncluded(selected.Name, false);
                }
            });
        }

        public ObservableCollection<LogicTriggerSourceItemViewModel> SourceItems { get; } = new ObservableCollection<LogicTriggerSourceItemViewModel>();

        public ICommand Remove { get; }

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic;

        protected override void OnSettingsChanged(string propertyName)
        {
            SyncItems();
            base.OnSettingsChanged(propertyName);
        }

        private void SyncItems()
        {
            // Names are compared in order. Sources ["A","B"] against items ["A","B"] skip the
            // rebuild, while ["B","A"] or a third name rebuilds every item.
            if (SourceItems.Select(i => i.ChannelName).SequenceEqual(Settings.LogicSources.Select(s => s.Name)))
            {
                return;
            }
            // The old items are disposed before Clear removes them from the list.
            foreach (LogicTriggerSourceItemViewModel item in SourceItems)
            {
                item.Dispose();
            }
            SourceItems.Clear();
            foreach (LogicTriggerSource source in Settings.LogicSources)
            {
                // Every source gets an item, whether included or not, so each channel has its own
                // toggle.
                SourceItems.Add(new LogicTriggerSourceItemViewModel(Settings, source.Name));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This class creates the items in SyncItems, so it disposes the current set here.
                foreach (LogicTriggerSourceItemViewModel item in SourceItems)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
