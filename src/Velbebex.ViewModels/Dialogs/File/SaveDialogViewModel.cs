using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a file to save waveforms to.</summary>
    public class SaveDialogViewModel : PathDialogViewModel
    {
        public SaveDialogViewModel(Action<string> onChosen, string filePath = null, string saveFilters = null, bool isReadOnly = false) : base(onChosen, filePath)
        {
            SaveFilters = saveFilters;
            IsReadOnly = isReadOnly;
        }

        public string SaveFilters { get; }

        /// <summary>A read-only source can only be written as a waveform file.</summary>
        public bool IsReadOnly { get; }
    }
}
