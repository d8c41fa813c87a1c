/*
 * Lists the names of the included logic sources and maps the chosen name to
 * Settings.SelectedLogicSource. That selection is the source whose condition the other logic rows
 * edit. The name list is built from Settings.LogicSources in the constructor and again on every
 * settings change. Including or removing a source elsewhere therefore shows up here.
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
    /// The included sources as a choice row: the chosen one is the source whose condition is edited.
    /// </summary>
    public class LogicTriggerIncludedSourcesViewModel : TriggerSettingsViewModelBase
    {
        public LogicTriggerIncludedSourcesViewModel(TriggerSettings settings = null) : base(settings)
        {
            SyncChoices();
        }

        public ObservableCollection<string> SourceNameCollection { get; } = new ObservableCollection<string>();

        public string SourceName
        {
            // Null when no source is selected.
            get => Settings.SelectedLogicSourceItem?.Name;
            set => Settings.SelectedLogicSource = value;
        }

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic;

        protected override void OnSettingsChanged(string propertyName)
        {
            // The names are refreshed before the base handler runs, so the list is up to date
            // during the base's handling.
            SyncChoices();
            base.OnSettingsChanged(propertyName);
        }

        private void SyncChoices()
        {
            // Names keep their order in LogicSources, and sources not flagged Included are left
            // out.
            ChoiceListHelper.Sync(SourceNameCollection, Settings.LogicSources.Where(s => s.Included).Select(s => s.Name));
        }
    }
}
