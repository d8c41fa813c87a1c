using Velbebex.Common.Types.File;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// Asks for a mask file to open or save through the dialog service's file dialogs. Returns
    /// null when cancelled or when no dialog service is registered.
    /// </summary>
    public static class MaskFileChooser
    {
        public static string ChooseOpen()
        {
            string chosen = null;
            Show(new OpenMaskFileDialogViewModel(path => chosen = path));
            return chosen;
        }

        /// <param name="name">The name the dialog starts with (in the home folder), e.g. the mask's name.</param>
        public static string ChooseSave(string name)
        {
            string chosen = null;
            string start = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                (string.IsNullOrWhiteSpace(name) ? "Mask" : name) + Velbebex.GarraRio.Model.Masks.MaskFile.Extension);
            Show(new SaveFileActionDialogViewModel(path => chosen = path, start, SaveFilters.Masks));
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
