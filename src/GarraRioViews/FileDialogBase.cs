using System;
using System.Collections.Generic;
using Gtk;
using Velbebex.Common.Types.Platform;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.File;
using GarraRio.GTK.Dialogs.FileDialogs;

namespace GarraRioViews
{
  /// <summary>
  /// File dialog - Provides FileDialog functionality shared by other dialogs.
  /// Implementing <see cref="IShowFileDialog"/> <br/>
  /// </summary>
  abstract class FileDialogBase : IFileDialog, IShowFileDialog, IDisposable
  {
    protected FileChooserDialog m_linuxSaveDialog;

    protected abstract DirectoryDialogView CreateWindowsDialog();

    protected abstract FileChooserDialog CreateLinuxDialog(object owner);

    private readonly FileDialogViewModelBase m_viewModel;

    /// <summary>File extensions of the filters, in filter order</summary>
    protected List<string> extensions;

    /// <summary>
    /// A null owner falls back to the main view, which stays null if that view is not a Window.
    /// </summary>
    protected FileDialogBase(FileDialogViewModelBase viewModel, object owner)
    {
      m_viewModel = viewModel;

      // Use owner if available
      if (owner == null)
      {
        // Default owner to main window
        IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        ParentWindow = viewLocator.MainView as Window;
      }
      else
      {
        ParentWindow = owner;
      }
    }

    #region IFileDialog

    /// <summary>
    /// Filter uses pairs of "name|patterns", with patterns separated by ';'.
    /// </summary>
    private string m_filter = "All (*.*)|*.*";
    private string m_initialDirectory = EnvironmentExtensions.GetPath();

    /// <inheritdoc />
    public bool AddExtension { get; set; }
    /// <inheritdoc />
    public bool CheckFileExists { get; set; }
    /// <inheritdoc />
    public bool CheckPathExists { get; set; }
    /// <inheritdoc />
    public string DefaultExt { get; set; }
    /// <inheritdoc />
    public bool DereferenceLinks { get; set; }

    /// <inheritdoc />
    public string FileName { get; set; }

    /// <inheritdoc />
    public string[] FileNames { get; set; }

    /// <inheritdoc />
    public string Filter
    {
      get { return m_filter; }
      set { m_filter = value; }
    }

    /// <inheritdoc />
    public int FilterIndex { get; set; }

    /// <inheritdoc />
    public string InitialDirectory
    {
      get { return m_initialDirectory; }
      set { m_initialDirectory = value; }
    }

    /// <inheritdoc />
    public bool RestoreDirectory { get; set; }

    /// <inheritdoc />
    public string Title { get; set; }
    /// <inheritdoc />
    public bool ValidateNames { get; set; }

    /// <summary>
    /// Owner
    /// </summary>
    protected object ParentWindow { get; private set; }

    #endregion IFileDialog

    #region IShowFileDialog

    /// <summary>
    /// The owner argument is ignored; ParentWindow from construction is used instead.
    /// </summary>
    public DialogResults ShowDialog(object owner)
    {
      return RunDialog();
    }

    DialogResults IShowFileDialog.ShowDialog()
    {
      // Default owner to main window
      IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
      Window owner = viewLocator.MainView as Window;
      return ShowDialog(owner);
    }

    protected DialogResults RunDialog()
    {
      // Windows gets the custom path view, every other host gets the GTK file chooser.
      DialogResults results = HostOS.HostOperatingSystem == HostOS.HostEnvironment.Windows ? ShowWindowsDialog() : ShowLinuxDialog();
      if (results != DialogResults.OK)
      {
        return results;
      }

      // Execute command on ViewModel; the dialog is assumed to be synchronous and gives control back
      // to the view model when it closes.
      m_viewModel.FilePath = FixExtension(FileName);
      m_viewModel.FileNames = FileNames;
      var completionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
      m_viewModel.Execute.Execute(completionSource);
      // Waits at most one second for the view model to complete; after that the task is completed
      // with false so later waiters never hang. The result is OK either way.
      completionSource.Task.Wait(TimeSpan.FromSeconds(1));
      if (!completionSource.Task.IsCompleted)
      {
        completionSource.TrySetResult(false);
      }
      return DialogResults.OK;
    }

    protected virtual string FixExtension(string fileName)
    {
      return fileName;
    }

    DialogResults ShowLinuxDialog()
    {
      // A new chooser is made on every call; the previous one was already disposed at the end of
      // the last call.
      m_linuxSaveDialog = CreateLinuxDialog(ParentWindow);
      m_linuxSaveDialog.SetCurrentFolder(InitialDirectory);
      // Open dialogs and saves with no suggested name have none; GTK refuses a null name.
      if (FileName != null) m_linuxSaveDialog.CurrentName = FileName;

      // Filters must be added before Run so the user can pick one; this also rebuilds the
      // extension list.
      CreateFilters();

      ResponseType responseType = (ResponseType)m_linuxSaveDialog.Run();

      FileName = m_linuxSaveDialog.Filename;
      FileNames = m_linuxSaveDialog.Filenames;

      for (int i = 0; i < m_linuxSaveDialog.Filters.Length; i++)
      {
        if (m_linuxSaveDialog.Filter == m_linuxSaveDialog.Filters[i])
        {
          // FilterIndex is one-based, so the first filter gives 1. It keeps its old value if no
          // filter matches.
          FilterIndex = i + 1;
          break;
        }
      }

      m_linuxSaveDialog.Dispose();

      return GetDialogResult(responseType);
    }

    DialogResults ShowWindowsDialog()
    {

      using (DirectoryDialogView windowsFolderDialog = CreateWindowsDialog())
      {
        ResponseType responseType = (ResponseType)windowsFolderDialog.Run();

        FileName = windowsFolderDialog.ChosenPath;
        // Only one path can be chosen here, so FileNames always holds exactly that path.
        FileNames = new[] {windowsFolderDialog.ChosenPath};

        return GetDialogResult(responseType);
      }
    }

    private static DialogResults GetDialogResult(ResponseType result)
    {
      switch (result)
      {
        case ResponseType.Help: return DialogResults.None;
        case ResponseType.Apply: return DialogResults.OK;
        case ResponseType.No: return DialogResults.Cancel;
        case ResponseType.Yes: return DialogResults.OK;
        case ResponseType.Close: return DialogResults.Cancel;
        case ResponseType.Cancel: return DialogResults.Cancel;
        case ResponseType.Ok: return DialogResults.OK;
        case ResponseType.DeleteEvent: return DialogResults.Cancel;
        case ResponseType.Accept: return DialogResults.OK;
        case ResponseType.Reject: return DialogResults.Cancel;
        case ResponseType.None: return DialogResults.None;
        default:
          // Any response code outside the known set throws instead of being mapped.
          throw new ArgumentOutOfRangeException("result", result, null);
      }
    }

    /// <summary>
    /// Creates linux style filters for the file chooser dialog
    /// </summary>
    private void CreateFilters()
    {
      // Rebuilt on each show so the extensions stay in step with the filters just added.
      extensions = new List<string>();

      // Windows and Linux have different approaches to setting up filter lists
      string[] filters = Filter.Split('|');
      for (int i = 0; i < filters.Length; i++)
      {
        FileFilter filter = new FileFilter { Name = filters[i] };
        // Reads the pattern half of the pair and skips it in the loop. An odd number of parts
        // throws IndexOutOfRangeException. For "Text|*.txt;*.log" the filter is named "Text" and
        // its extension is ".txt", the first pattern's: one extension per filter, so FilterIndex
        // indexes the list.
        string[] splitFilter = filters[++i].Split(';');
        string extension = null;
        foreach (string shortFilter in splitFilter)
        {
          string filterString = shortFilter.Replace(" ", string.Empty);
          filter.AddPattern(filterString);
          // Removing '*' turns "*.txt" into ".txt"; a pattern with a wildcard extension, such as
          // "*.*", gives no extension.
          string patternExtension = filterString.Replace("*", string.Empty);
          extension ??= patternExtension == "." ? string.Empty : patternExtension;
        }
        extensions.Add(extension ?? string.Empty);
        m_linuxSaveDialog.AddFilter(filter);
      }
    }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_linuxSaveDialog?.Dispose();
      }
    }

    /// <inheritdoc />
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IShowFileDialog
  }
}
