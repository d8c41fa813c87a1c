/*
 * Fills a pick list with file-type names and selects the given name, or the first type when none
 * is given. SelectedFileType is the selected item's name, or null when nothing is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>A list of file types (extensions) to pick one from.</summary>
    public class FileTypeAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        public FileTypeAutoCompleteListBoxViewModel(IEnumerable<string> fileTypes, string selected = null)
        {
            SetItems(fileTypes.Select(t => new AutoCompleteListBoxListItem(t)));
            SelectByName(selected ?? fileTypes.FirstOrDefault());
        }

        public string SelectedFileType => SelectedItem?.Name;
    }
}
