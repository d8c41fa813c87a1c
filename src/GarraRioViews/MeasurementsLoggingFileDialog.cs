using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
using System;
using System.IO;
using Velbebex.Common.Types.Platform;

namespace GarraRioViews
{
  /// <summary>
  /// Control File Dialog View for measurements logging, responsible for showing save dialog for user to
  /// provide the compatibility test suite file path for logging of status and results
  /// </summary>
  sealed class MeasurementsLoggingFileDialog : FileDialogBase, ISaveFileDialog
  {
    /// <summary>
    /// The options are applied before the view model path, so the path's directory and name win.
    /// </summary>
    public MeasurementsLoggingFileDialog(MeasurementsLoggingFilePathDialogViewModel viewModel, object owner) : base(viewModel, owner)
    {
      FileDialogs.SetCommonOptions(this);
      FileDialogs.SetSaveOptions(this, SaveFilters.MeasurementLog);
      string directoryName = Path.GetDirectoryName(viewModel.FilePath);
      string fileName = Path.GetFileName(viewModel.FilePath);

      // Directory and name are taken separately because the chooser needs a start folder and a
      // name apart.
      if (directoryName != null)
      {
        InitialDirectory = directoryName;
      }
      if (fileName != null)
      {
        FileName = fileName;
      }
    }

    #region Implementation Interfaces

    /// <inheritdoc />
    public bool CreatePrompt { get; set; }

    /// <inheritdoc />
    public bool OverwritePrompt { get; set; }
    #endregion Implementation Interfaces

    protected override GarraRio.GTK.Dialogs.FileDialogs.DirectoryDialogView CreateWindowsDialog()
    {
      return new GarraRio.GTK.Dialogs.FileDialogs.SimpleSaveFileDialogView() { TransientFor = ParentWindow as Gtk.Window };
    }

    protected override Gtk.FileChooserDialog CreateLinuxDialog(object owner)
    {
      return new Gtk.FileChooserDialog(Title, owner as Gtk.Window, Gtk.FileChooserAction.Save, "Cancel", Gtk.ResponseType.Cancel, "Save", Gtk.ResponseType.Accept);
    }

    /// <summary>
    /// Appends the extension of the chosen filter when the name lacks it. A zero FilterIndex passes
    /// the check and then throws on index -1.
    /// </summary>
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
        // For "log" with ".xml" this gives "log.xml". An empty extension never adds anything.
        return fileName + extensions[FilterIndex - 1];
      }

      // Otherwise all good, return filename we matched
      return base.FixExtension(fileName);
    }
  }
}
