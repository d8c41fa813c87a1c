/*
 * Fills the autocomplete list once, with one item per SetupWizardPreset: the preset's name as text
 * and the preset itself as the tag. Adding and deleting items are refused. Every selection change
 * is turned into a TestChanged event that carries the selected preset.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>The guided tests to choose from (one per preset).</summary>
    public class SelectTestAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        public SelectTestAutoCompleteListBoxViewModel()
        {
            SetItems(SetupWizardPreset.All.Select(p => new AutoCompleteListBoxListItem(p.Name, p)));
        }

        /// <summary>Raised after the test chosen changed (also to none).</summary>
        public event Action<SetupWizardPreset> TestChanged;

        /// <summary>
        /// This is null when nothing is selected or when the item's tag is not a preset.
        /// </summary>
        public SetupWizardPreset SelectedTest => SelectedItem?.Tag as SetupWizardPreset;

        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        /// <summary>
        /// The item argument is not used. SelectedTest is read again, so clearing the selection
        /// raises the event with null.
        /// </summary>
        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item) => TestChanged?.Invoke(SelectedTest);
    }
}
