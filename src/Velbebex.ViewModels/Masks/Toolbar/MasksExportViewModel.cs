/*
 * Lets the user export the mask being edited. The Export command asks ChooseFile for a path and,
 * unless the answer is blank, passes it to ExportTo. ExportTo adds the mask file extension when it
 * is missing and hands the path to the model's export. ChooseFile can be replaced, which swaps the
 * prompt without changing the command.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Masks.Toolbar
{
    /// <summary>
    /// Exports the mask being edited to a file chosen through <see cref="ChooseFile"/>.
    /// </summary>
    public class MasksExportViewModel : MasksModelViewModelBase
    {
        public MasksExportViewModel(MasksModel model = null) : base(model)
        {
            // Suggests the draft's name when a draft exists, otherwise the edited mask's name;
            // with neither, null is passed as the suggestion.
            ChooseFile = () => MaskFileChooser.ChooseSave((Model.Draft ?? Model.Editing)?.Name);
            Export = new RelayCommand(() =>
            {
                string path = ChooseFile?.Invoke();
                if (!string.IsNullOrWhiteSpace(path))
                {
                    ExportTo(path);
                }
            });
        }

        public ICommand Export { get; }

        /// <summary>Asks the user for the file to write; null or empty cancels.</summary>
        public Func<string> ChooseFile { get; set; }

        public bool CanExport => Model.Draft != null || Model.Editing != null;

        public bool ExportTo(string path)
        {
            try
            {
                // The check ignores case, so a path already ending in the extension in any case is
                // kept as it is; any other path gets MaskFile.Extension appended.
                if (!path.EndsWith(MaskFile.Extension, StringComparison.OrdinalIgnoreCase))
                {
                    path += MaskFile.Extension;
                }
                return Model.Export(path);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                // File-system and permission errors are reported as false rather than thrown; any
                // other exception still propagates to the caller.
                return false;
            }
        }
    }
}
