using Velbebex.Common.Types.File;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// Asks for a reference waveform file to save or load through the dialog service's file
    /// dialogs. Returns null when cancelled or when no dialog service is registered.
    /// </summary>
    public static class ReferenceWaveformFileChooser
    {
        public static string ChooseSave(string fileName)
        {
            string chosen = null;
            Show(new SaveFileActionDialogViewModel(path => chosen = path, fileName, SaveFilters.ReferenceWaveforms));
            return chosen;
        }

        public static string ChooseOpen()
        {
            string chosen = null;
            Show(new SelectFileOpenDialogViewModel(path => chosen = path, SaveFilters.ReferenceWaveforms));
            return chosen;
        }

        private static void Show(FileDialogViewModelBase dialog)
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<IDialogService>()) return;
            using (dialog)
            {
                ioc.Resolve<IDialogService>().ShowModal(dialog);
            }
        }
    }
}
