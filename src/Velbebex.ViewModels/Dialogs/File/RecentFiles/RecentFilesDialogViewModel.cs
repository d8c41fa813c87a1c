/*
 * Shows the recent files as tiles and closes itself before it hands any action to FileActions.
 * Each tile gets this view model's Open method as its callback, so a click closes the lightbox and
 * then opens that path. Browse likewise closes the lightbox and then shows the file chooser. Close
 * only dismisses the lightbox.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Files;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.SaveFileProcess;

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>
    /// The open-file lightbox: a tile per recent file, which opens it, and Browse, which opens the
    /// file chooser. Opening a file closes the lightbox.
    /// </summary>
    public class RecentFilesDialogViewModel : ViewModelBase, ILightboxViewModel
    {
        public RecentFilesDialogViewModel(FilesModel files)
        {
            // A null model falls back to the shared FilesModel.Instance.
            files = files ?? FilesModel.Instance;
            // The tiles are built once from the recent-file list as it is now, so later changes to
            // that list do not reach this open lightbox.
            RecentFileItems = new ObservableCollection<RecentFileItemViewModel>(
                files.RecentFiles.Select(p => new RecentFileItemViewModel(p, Open)));
            CloseCommand = new RelayCommand(() => Lightboxes.Close(this));
            BrowseCommand = new RelayCommand(() =>
            {
                // The lightbox is closed before the chooser is shown.
                Lightboxes.Close(this);
                FileActions.ShowOpenDialog();
            });
        }

        public string TitleResourceString => "LoadAndSave.RecentFiles";

        public ObservableCollection<RecentFileItemViewModel> RecentFileItems { get; }

        public ICommand CloseCommand { get; }

        public ICommand BrowseCommand { get; }

        private void Open(string path)
        {
            // Closing comes first here too, so the lightbox is gone before the file opens.
            Lightboxes.Close(this);
            FileActions.Open(path);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This view model created the tiles, so it disposes them.
                foreach (var item in RecentFileItems) item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
