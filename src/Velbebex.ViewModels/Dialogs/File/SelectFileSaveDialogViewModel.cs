using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a file to save a <typeparamref name="T"/> to, with a filter and a starting folder.</summary>
    public class SelectFileSaveDialogViewModel<T> : PathDialogViewModel
    {
        public SelectFileSaveDialogViewModel(Action<string> onChosen, string filter = null, string directory = null) : base(onChosen, null)
        {
            Filter = filter;
            Directory = directory ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public string Filter { get; }

        public string Directory { get; }
    }
}
