using Velbebex.Common.Types.File;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// Asks for a lookup template file to load or create (and for the CSV file of a table export)
    /// through the dialog service's file dialogs. Returns null when cancelled or when no dialog
    /// service is registered.
    /// </summary>
    public static class SerialDecodingFileChooser
    {
        public const string CsvFilter = "CSV files (*.csv)|*.csv";

        public static string ChooseTemplateToLoad()
        {
            string chosen = null;
            Show(new OpenTemplateFileDialogViewModel(path => chosen = path));
            return chosen;
        }

        public static string ChooseTemplateToCreate()
        {
            string chosen = null;
            Show(new SaveFileActionDialogViewModel(path => chosen = path, null, SaveFilters.SerialDecodingTemplates));
            return chosen;
        }

        public static string ChooseCsvToExport()
        {
            string chosen = null;
            Show(new ExportFileDialogViewModel(path => chosen = path, CsvFilter));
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
