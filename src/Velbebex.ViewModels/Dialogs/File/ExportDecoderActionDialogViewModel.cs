using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The generic save dialog that picks the file an "export decoder" action writes to; the
    /// chosen path goes to the callback.
    /// </summary>
    public class ExportDecoderActionDialogViewModel : PathDialogViewModel
    {
        public ExportDecoderActionDialogViewModel(Action<string> onChosen, string filePath = null) : base(onChosen, filePath)
        {
        }
    }
}
