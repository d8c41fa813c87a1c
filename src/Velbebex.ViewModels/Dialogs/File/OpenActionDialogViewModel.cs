using System;
using Velbebex.Interfaces.UI;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Opens a file of one category for an action (the category picks the filter).</summary>
    public class OpenActionDialogViewModel : PathDialogViewModel
    {
        public OpenActionDialogViewModel(FileCategory category, Action<string> onChosen, string filePath = null) : base(onChosen, filePath)
        {
            Category = category;
        }

        public FileCategory Category { get; }
    }
}
