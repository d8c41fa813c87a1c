using System;
using System.IO;
using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Attributes;
using Velbebex.ViewModels.Dialogs.File;

namespace GarraRioViews
{
  /// <summary>
  /// Save file dialog, adds the default extension on save as
  /// </summary>
  sealed class GenericSaveFileDialog : FileDialogBase, ISaveFileDialog
  {
    [GherkinTag(GherkinTags.UserNavigation, GherkinTags.UIMiscellaneous)]
    public GenericSaveFileDialog(FileDialogViewModelBase viewModel, object owner) : base(viewModel, owner)
    {
      // Options are applied first, then the path from the view model overrides the initial
      // directory and file name.
      FileDialogs.SetCommonOptions(this);
      FileDialogs.SetSaveOptions(this, SaveFilters.Generic);
      string directoryName = string.IsNullOrEmpty(viewModel.FilePath) ? null : Path.GetDirectoryName(viewModel.FilePath);
      string fileName = string.IsNullOrEmpty(viewModel.FilePath) ? null : Path.GetFileName(viewModel.FilePath);

      // An empty path, or a root for which GetDirectoryName gives null, keeps the default initial
      // directory.
      if (directoryName != null)
      {
        InitialDirectory = directoryName;
      }
      if (fileName != null)
      {
        FileName = fileName;
      }
    }

    /// <inheritdoc />
    protected override GarraRio.GTK.Dialogs.FileDialogs.DirectoryDialogView CreateWindowsDialog()
    {
      return new GarraRio.GTK.Dialogs.FileDialogs.SimpleSaveFileDialogView { TransientFor = ParentWindow as Gtk.Window };
    }

    /// <inheritdoc />
    protected override Gtk.FileChooserDialog CreateLinuxDialog(object owner)
    {
      return new Gtk.FileChooserDialog(Title, owner as Gtk.Window, Gtk.FileChooserAction.Save, "Cancel", Gtk.ResponseType.Cancel, "Save", Gtk.ResponseType.Accept);
    }

    #region Implementation Interfaces

    /// <inheritdoc />
    public bool CreatePrompt { get; set; }

    /// <inheritdoc />
    public bool OverwritePrompt { get; set; }
    #endregion Implementation Interfaces

    protected override string FixExtension(string fileName)
    {
      // Check if valid for us, and we have the intended extension type
      if (fileName == null || extensions == null || extensions.Count <= FilterIndex - 1)
      {
        // invalid - return the filename we have
        return fileName;
      }

      // An empty extension means any extension or a file without extension
      if (!fileName.EndsWith(extensions[FilterIndex - 1]))
      {
        // For "trace" with the filter ".csv" this gives "trace.csv". An empty extension always
        // matches, so nothing is appended.
        return fileName + extensions[FilterIndex - 1];
      }

      // Otherwise all good, return filename we matched
      return base.FixExtension(fileName);
    }
  }
}
