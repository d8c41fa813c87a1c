/*
 * Save-file dialogs built on the shared file-dialog base. Each constructor applies common options,
 * then save options with a filter list from its view model. On request each creates either a
 * simple paste-path dialog or a GTK Save chooser. SaveFileActionDialog also seeds the starting
 * directory and base name from the view model's path. Both classes override FixExtension to add
 * the extension of the selected filter when the name lacks it.
 */
using System.IO;

using Gtk;

using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Dialogs.FileDialogs;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

using Button = Gtk.Button;
using FileChooserAction = Gtk.FileChooserAction;
using IDisposable = System.IDisposable;

// ReSharper disable once CheckNamespace
namespace GarraRioViews;

#region Namespace: GarraRioViews
internal sealed class SaveFileActionDialog : FileDialogBase, ISaveFileDialog
{
    public bool CreatePrompt { get; set; }
    public bool OverwritePrompt { get; set; }

    public SaveFileActionDialog(SaveFileActionDialogViewModel viewModel, object parentView) : base(viewModel, parentView)
    {
        FileDialogs.SetCommonOptions(this);
        FileDialogs.SetSaveOptions(this, viewModel.Filters);

        var directory = Path.GetDirectoryName(viewModel.FilePath);
        // The extension is dropped here, so /data/run1.wav seeds the name run1, and FixExtension
        // later adds whichever extension the chosen filter has.
        var file = Path.GetFileNameWithoutExtension(viewModel.FilePath);
        if (directory != null)
        {
            InitialDirectory = directory;
        }
        if (file != null)
        {
            FileName = file;
        }
    }

    protected override DirectoryDialogView CreateWindowsDialog()
    {
        return new SimpleSaveFileDialogView { TransientFor = ParentWindow as Window };
    }
    protected override FileChooserDialog CreateLinuxDialog(object parentView)
    {
        return new FileChooserDialog(Title,
            parentView as Window,
            FileChooserAction.Save,
            "Cancel",
            ResponseType.Cancel,
            "Save",
            ResponseType.Accept);
    }

    #region Overrides of FileDialogBase
    protected override string FixExtension(string filename)
    {
        // FilterIndex is 1-based: with extensions [".wav", ".csv"] and FilterIndex 2, "run1"
        // becomes "run1.csv", while "run1.csv" goes on to the base handling; a null name or list,
        // or an index past the list, returns the name unchanged.
        if (filename == null || extensions == null || extensions.Count <= FilterIndex - 1)
        {
            return filename;
        }
        return !filename.EndsWith(extensions[FilterIndex - 1]) 
            ? filename + extensions[FilterIndex - 1] 
            : base.FixExtension(filename);
    }
    #endregion
}
#endregion

#region Namespace: GarraRioViews
internal sealed class SaveFileDialog : FileDialogBase, ISaveFileDialog
{
    #region Implementation of ISaveFileDialog
    public bool CreatePrompt { get; set; }
    public bool OverwritePrompt { get; set; }
    #endregion

    public SaveFileDialog(SaveDialogViewModel viewModel, Window parent = null) : base(viewModel, parent)
    {
        FileDialogs.SetCommonOptions(this);
        // A read-only view model always gets the wave write filters, whatever SaveFilters holds.
        var filters = viewModel.IsReadOnly ? SaveFilters.WaveWriteFilters : viewModel.SaveFilters;
        FileDialogs.SetSaveOptions(this, filters);
    }

    protected override DirectoryDialogView CreateWindowsDialog()
    {
        return new SimpleSaveFileDialogView { TransientFor = ParentWindow as Window };
    }
    protected override FileChooserDialog CreateLinuxDialog(object parentView)
    {
        return new FileChooserDialog(Title,
            parentView as Window,
            FileChooserAction.Save,
            "Cancel",
            ResponseType.Cancel,
            "Save",
            ResponseType.Accept);
    }

    #region Overrides of FileDialogBase
    protected override string FixExtension(string filename)
    {
        if (filename == null || extensions == null || extensions.Count <= FilterIndex - 1)
        {
            return filename;
        }
        return !filename.EndsWith(extensions[FilterIndex - 1]) 
            ? filename + extensions[FilterIndex - 1] 
            : base.FixExtension(filename);
    }
    #endregion
}
#endregion
