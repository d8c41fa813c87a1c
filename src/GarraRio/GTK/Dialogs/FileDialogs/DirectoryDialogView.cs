using Gtk;
using GarraRio.GTK.DialogService;
using GarraRioViews;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs.File;

namespace GarraRio.GTK.Dialogs.FileDialogs
{
  /// <summary>
  /// Directory Dialog View - Provides dialog for choosing a folder/directory,
  /// </summary>
  public class DirectoryDialogView : DialogView, IPathChooser
  {
    /// <summary>
    /// For the path dialogs that build their own content.
    /// </summary>
    public DirectoryDialogView()
    {
    }

    /// <summary>
    /// The folder chooser of a folder dialog's view model: it starts in the view model's folder,
    /// and Select writes the chosen folder back and runs the view model's Execute.
    /// </summary>
    public DirectoryDialogView(FolderDialogViewModelBase viewModel, Window owner)
    {
      var localizer = VelbebexIoC.Default.Resolve<Localizer>();
      TransientFor = owner;
      Title = localizer.GetString("CommonTerms.SelectedFolderPath");
      var chooser = new FileChooserWidget(FileChooserAction.SelectFolder) { Vexpand = true, Hexpand = true };
      if (System.IO.Directory.Exists(viewModel.FolderName))
      {
        chooser.SetCurrentFolder(viewModel.FolderName);
      }
      ContentArea.PackStart(chooser, true, true, 0);
      AddButton(localizer.GetString("CommonTerms.Cancel"), ResponseType.Cancel);
      AddButton(localizer.GetString("CommonTerms.Select"), ResponseType.Accept);
      Response += (s, e) =>
      {
        if (e.ResponseId != ResponseType.Accept)
        {
          return;
        }
        ChosenPath = string.IsNullOrEmpty(chooser.Filename) ? chooser.CurrentFolder : chooser.Filename;
        viewModel.FolderName = ChosenPath;
        viewModel.Execute.Execute(null);
      };
      SetDefaultSize(640, 480);
      ShowAll();
    }

    /// <summary>
    /// Chosen file/folder path
    /// </summary>
    public string ChosenPath { get; protected set; }
  }
}
