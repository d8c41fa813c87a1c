using Velbebex.Helpers.Files;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// Asks for a file for a callback (where to save, which sound or program to use) through the
    /// dialog service's file dialogs. Returns null when cancelled or when no dialog service is
    /// registered.
    /// </summary>
    public static class ActionFileChooser
    {
        public static string ChooseOpen(string current)
        {
            string chosen = null;
            var directory = string.IsNullOrWhiteSpace(current) ? null : System.IO.Path.GetDirectoryName(current);
            return Show(new SelectFileOpenDialogViewModel(path => chosen = path, null, directory)) ? chosen : null;
        }

        /// <summary>Where the save callback writes its CSV files: the toolkit's own save dialog when there is one.</summary>
        public static string ChooseSave(string current)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<INativeFileDialogService>())
            {
                var native = ioc.Resolve<INativeFileDialogService>();
                var blank = string.IsNullOrWhiteSpace(current);
                var types = new[] { GarraRioFileType.Csv };
                return native.ShowNativeSaveDialog(blank ? null : System.IO.Path.GetFileName(current),
                    blank ? null : System.IO.Path.GetDirectoryName(current), types, types[0]) == Result.Ok ? native.Filename : null;
            }

            string chosen = null;
            return Show(new SaveFileActionDialogViewModel(path => chosen = path, current)) ? chosen : null;
        }

        /// <summary>Where the export decoder callback writes: the generic save dialog.</summary>
        public static string ChooseExport(string current)
        {
            string chosen = null;
            return Show(new ExportDecoderActionDialogViewModel(path => chosen = path, current)) ? chosen : null;
        }

        private static bool Show(FileDialogViewModelBase dialog)
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<IDialogService>())
            {
                return false;
            }
            using (dialog)
            {
                ioc.Resolve<IDialogService>().ShowModal(dialog);
            }
            return true;
        }
    }
}
