using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses a waveform file to open, with the filter of the files the program reads.</summary>
    public class OpenDialogViewModel : PathDialogViewModel
    {
        public OpenDialogViewModel(Action<string> onChosen, string openFilters = null, string filePath = null) : base(onChosen, filePath)
        {
            OpenFilters = openFilters;
        }

        public string OpenFilters { get; }
    }
}
