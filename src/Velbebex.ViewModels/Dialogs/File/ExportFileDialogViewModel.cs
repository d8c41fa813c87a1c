using System;
using System.IO;
using Velbebex.Common.Types.File;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The save dialog of an export: its filter ("name|patterns" pairs) and starting folder; the
    /// chosen path goes to the callback.
    /// </summary>
    public class ExportFileDialogViewModel : PathDialogViewModel
    {
        public ExportFileDialogViewModel(Action<string> onChosen, string filter = null, string initialDirectory = null, string filePath = null)
            : base(onChosen, filePath)
        {
            Filter = string.IsNullOrEmpty(filter) ? SaveFilters.Generic : filter;
            InitialDirectory = !string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory)
                ? initialDirectory
                : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string Filter { get; }

        public string InitialDirectory { get; }
    }
}
