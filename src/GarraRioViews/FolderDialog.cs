/*
 * Opens a GTK folder chooser that starts in the view model's folder, or in the HOME folder when
 * that folder does not exist. When the user accepts, the chosen folder goes into FolderName and
 * the view model, and the view model's Execute command runs. The GTK response is then mapped to
 * DialogResults. The parameterless ShowDialog opens nothing and returns None, so only
 * ShowDialog(object) shows the chooser.
 */
using Gtk;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs.File;
using System;
using Velbebex.Common.Types.Platform;

namespace GarraRioViews
{
  /// <summary>
  /// GTK implementation of the <see cref="IFolderDialog"/> interface.
  /// </summary>
  sealed class FolderDialog : IFolderDialog
  {
    private readonly FolderDialogViewModelBase m_viewModel;
    private readonly Localizer m_localizer;
    /// <summary>
    /// Holds the chooser only while ShowDialog(object) runs; it is disposed before that method
    /// returns.
    /// </summary>
    private FileChooserDialog m_linuxSaveDialog;
    private const string HomeVariable = "HOME";
    private string m_folderName;

    public FolderDialog(FolderDialogViewModelBase viewModel, Window owner)
    {
      m_viewModel = viewModel;
      m_localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    }

    /// <inheritdoc/>
    public string FolderName
    {
      get { return m_folderName; }
      set { m_folderName = value; }
    }

    /// <inheritdoc/>
    public DialogResults ShowDialog()
    {
      return DialogResults.None;
    }

    private FileChooserDialog GetFolderChooser(object owner)
    {
      // An owner that is not a Window gives the chooser no parent, because the "as" cast yields
      // null.
      return new FileChooserDialog(m_localizer.GetString("CommonTerms.SelectedFolderPath"), owner as Window, FileChooserAction.SelectFolder, m_localizer.GetString("CommonTerms.Cancel"), ResponseType.Cancel, m_localizer.GetString("CommonTerms.Select"), ResponseType.Accept);
    }

    /// <inheritdoc/>
    public DialogResults ShowDialog(object owner)
    {
      m_linuxSaveDialog = GetFolderChooser(owner);
      // A null, empty or missing folder makes Directory.Exists return false, so the chooser falls
      // back to HOME.
      if (System.IO.Directory.Exists(m_viewModel.FolderName))
      {
        m_linuxSaveDialog.SetCurrentFolder(m_viewModel.FolderName);
      }
      else
      {
        // HOME environment variable 
        m_linuxSaveDialog.SetCurrentFolder(Environment.GetEnvironmentVariable(HomeVariable));
      }
      m_linuxSaveDialog.Show();
      ResponseType responseType = (ResponseType)m_linuxSaveDialog.Run();
      // Only an accepted choice reaches the view model: the chosen folder (the chooser's file
      // name), falling back to its current folder when nothing is selected.
      if (responseType == ResponseType.Accept || responseType == ResponseType.Ok)
      {
        FolderName = string.IsNullOrEmpty(m_linuxSaveDialog.Filename) ? m_linuxSaveDialog.CurrentFolder : m_linuxSaveDialog.Filename;
        m_viewModel.FolderName = FolderName;

        var completionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
        // The wait is capped at one second, after which the task is completed with false.
        m_viewModel.Execute.Execute(completionSource);
        completionSource.Task.Wait(TimeSpan.FromSeconds(1));
        if (!completionSource.Task.IsCompleted)
        {
          completionSource.TrySetResult(false);
        }
      }
      // Disposed only after Filename and CurrentFolder have been read, because the chooser cannot
      // be queried once it is disposed.
      m_linuxSaveDialog.Dispose();

      // Closing the window (DeleteEvent) maps to Cancel and Help maps to None; any response value
      // not listed throws.
      switch (responseType)
      {
        case ResponseType.Help:
        case ResponseType.None:
          return DialogResults.None;

        case ResponseType.Apply:
        case ResponseType.Yes:
        case ResponseType.Ok:
        case ResponseType.Accept:
          return DialogResults.OK;

        case ResponseType.No:
        case ResponseType.Close:
        case ResponseType.Cancel:
        case ResponseType.DeleteEvent:
        case ResponseType.Reject:
          return DialogResults.Cancel;
        default:
          throw new ArgumentOutOfRangeException("response", responseType, null);
      }
    }
  }
}
