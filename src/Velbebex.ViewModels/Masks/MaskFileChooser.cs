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

        public static string ChooseSave()
        {
            string chosen = null;
            Show(new SaveFileActionDialogViewModel(path => chosen = path, null, SaveFilters.Masks));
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
