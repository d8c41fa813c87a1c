/*
 * Offers the setup wizard presets (the passed list, or SetupWizardPreset.All when none is given)
 * as a fixed autocomplete list. Each item is shown by preset name and carries the preset as its
 * tag, and PresetChanged reports every selection change. Adding and deleting items are always
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>The presets to choose a channel's setup from; choosing none leaves the channel as it is.</summary>
    public class SetupWizardAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly IReadOnlyList<SetupWizardPreset> _presets;

        public SetupWizardAutoCompleteListBoxViewModel(IReadOnlyList<SetupWizardPreset> presets = null)
        {
            _presets = presets ?? SetupWizardPreset.All;
            SetItems(_presets.Select(p => new AutoCompleteListBoxListItem(p.Name, p)));
        }

        /// <summary>Raised after the preset chosen changed (also to none).</summary>
        public event Action<SetupWizardPreset> PresetChanged;

        public SetupWizardPreset SelectedPreset
        {
            // Reads the preset back from the selected item's tag, giving null when nothing is
            // selected.
            get => SelectedItem?.Tag as SetupWizardPreset;
            // Selects by item name rather than by the preset object, so presets that share a name
            // cannot be told apart.
            set => SelectByName(value?.Name);
        }

        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item) => PresetChanged?.Invoke(SelectedPreset);
    }
}
