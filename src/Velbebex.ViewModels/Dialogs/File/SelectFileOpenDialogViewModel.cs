using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a file (or several) to open, with a filter and a starting folder.</summary>
    public class SelectFileOpenDialogViewModel : PathDialogViewModel
    {
        public SelectFileOpenDialogViewModel(Action<string> onChosen, string filter = null, string directory = null, bool isMultiSelect = false) : base(onChosen, null)
        {
            Filter = filter;
            Directory = directory ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            IsMultiSelect = isMultiSelect;
        }

        public string Filter { get; }

        public string Directory { get; }

        public bool IsMultiSelect { get; }
    }
}
