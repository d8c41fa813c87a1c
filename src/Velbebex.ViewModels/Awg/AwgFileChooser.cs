using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// Asks for the waveform file (CSV of samples) to import or export through the dialog
    /// service's file dialogs. Returns null when cancelled or when no dialog service is registered.
    /// </summary>
    public static class AwgFileChooser
    {
        public const string Filter = "CSV files (*.csv)|*.csv";

        public static string ChooseOpen()
        {
            string chosen = null;
            Show(new SelectFileOpenDialogViewModel(path => chosen = path, Filter));
            return chosen;
        }

        public static string ChooseSave()
        {
            string chosen = null;
            Show(new SaveFileActionDialogViewModel(path => chosen = path, null, Filter));
            return chosen;
        }

        private static void Show(FileDialogViewModelBase dialog)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IDialogService>())
            {
                using (dialog)
                {
                    ioc.Resolve<IDialogService>().ShowModal(dialog);
                }
            }
        }
    }
}
