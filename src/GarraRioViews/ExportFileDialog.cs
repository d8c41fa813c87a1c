using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Attributes;
using Velbebex.ViewModels.Dialogs.File;
using System;
using Velbebex.Common.Types.Platform;

namespace GarraRioViews
{
  /// <summary>
  /// Control Export File Dialog View, responsible for showing save dialog for user to
  /// set file path of the export
  /// </summary>
  sealed class ExportFileDialog : FileDialogBase, ISaveFileDialog
  {
    [GherkinTag(GherkinTags.UserNavigation, GherkinTags.UIMiscellaneous)]
    public ExportFileDialog(ExportFileDialogViewModel viewModel, object owner) : base(viewModel, owner)
    {
      // InitialDirectory is set again explicitly, overriding whatever the options helper left
      // there.
      FileDialogs.SetSaveOptions(this, viewModel.Filter, viewModel.InitialDirectory);
      InitialDirectory = viewModel.InitialDirectory;
    }

    #region Implementation Interfaces

    /// <inheritdoc />
    public bool CreatePrompt { get; set; }

    /// <inheritdoc />
    public bool OverwritePrompt { get; set; }
    #endregion Implementation Interfaces

    protected override GarraRio.GTK.Dialogs.FileDialogs.DirectoryDialogView CreateWindowsDialog()
    {
      return new GarraRio.GTK.Dialogs.FileDialogs.SimpleSaveFileDialogView { TransientFor = ParentWindow as Gtk.Window };
    }

    protected override Gtk.FileChooserDialog CreateLinuxDialog(object owner)
    {
      return new Gtk.FileChooserDialog(Title, owner as Gtk.Window, Gtk.FileChooserAction.Save, "Cancel", Gtk.ResponseType.Cancel, "Save", Gtk.ResponseType.Accept);
    }

    /// <summary>
    /// Uses the extension of the filter chosen last; FilterIndex is one-based.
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
        // For example, "run1" with ".txt" becomes "run1.txt". A name that already ends in the
        // extension is left unchanged.
        return fileName + extensions[FilterIndex - 1];
      }

      // Otherwise all good, return filename we matched
      return base.FixExtension(fileName);
    }
  }
}
