/*
 * Open-file dialogs that configure a shared file-dialog base from their view models.
 * OpenFileDialogBase sets common and open options and creates either a simple paste-path dialog or
 * a GTK file chooser whose multi-select follows Multiselect. The subclasses add their own option
 * sets and starting directory after the base constructor has run. OpenActionFileDialog also picks
 * its filter from the view model's file category and splits the model's file path into a starting
 * directory and a file name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Gtk;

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
internal sealed class OpenActionFileDialog : OpenFileDialogBase
{
    public OpenActionFileDialog(OpenActionDialogViewModel model, Window parent = null) : base(model, parent)
    {
        // FloatWave maps to null and so ends in the exception below; a category absent from the
        // table makes the indexer throw KeyNotFoundException.
        var filter = Filters[model.Category];
        if (filter == null)
        {
            throw new InvalidOperationException($"Category {model.Category} unsupported by open action dialog.");
        }

        FileDialogs.SetOpenOptions(this, filter);

        // For a path such as /data/run1.wav this gives InitialDirectory /data and FileName
        // run1.wav; GetDirectoryName returns null for a root or null path, which keeps the base
        // defaults.
        var directory = Path.GetDirectoryName(model.FilePath);
        if (directory != null)
        {
            InitialDirectory = directory;
        }

        var file = Path.GetFileName(model.FilePath);
        if (file != null)
        {
            FileName = file;
        }
    }
    /// <summary>
    /// Filter strings use the "description|pattern" pair format.
    /// </summary>
    private static readonly Dictionary<FileCategory, string> Filters = new()
    {
        { FileCategory.FloatWave, null },
        { FileCategory.GarraRioWave, "(*.wav)|*.wav" }
    };

    protected override DirectoryDialogView CreateWindowsDialog()
    {
        return new SimpleOpenFileDialogView { TransientFor = ParentWindow as Window };
    }
    protected override FileChooserDialog CreateLinuxDialog(object parentView)
    {
        // Accept is the confirming response for the chooser; SelectMultiple reads Multiselect when
        // the chooser is built, so Multiselect must be set before then.
        return new FileChooserDialog(Title,
            parentView as Window,
            FileChooserAction.Open,
            "Cancel",
            ResponseType.Cancel,
            "Open",
            ResponseType.Accept)
        {
            SelectMultiple = Multiselect
        };
    }
}
#endregion

#region Namespace: GarraRioViews
internal class OpenFileDialogBase : FileDialogBase, IOpenFileDialog
{
    public OpenFileDialogBase(FileDialogViewModelBase model, Window parent = null) : base(model, parent)
    {
        FileDialogs.SetCommonOptions(this);
        FileDialogs.SetOpenOptions(this);
    }

    #region Implementation of IOpenFileDialog
    public bool Multiselect { get; set; }
    public bool ShowReadOnly { get; set; }

    protected override DirectoryDialogView CreateWindowsDialog()
    {
        return new SimpleOpenFileDialogView { TransientFor = ParentWindow as Window };
    }
    protected override FileChooserDialog CreateLinuxDialog(object parentView)
    {
        return new FileChooserDialog(Title,
            parentView as Window,
            FileChooserAction.Open,
            "Cancel",
            ResponseType.Cancel,
            "Open",
            ResponseType.Accept)
        {
            SelectMultiple = Multiselect
        };
    }

    public Stream OpenFile()
    {
        // Opens the chosen FileName read-only with FileMode.Open, which throws if the file is
        // missing; the caller owns and disposes the stream.
        return new FileStream(FileName, FileMode.Open, FileAccess.Read);
    }
    #endregion
}
#endregion

#region Namespace: GarraRioViews
internal sealed class OpenMaskFileDialog : OpenFileDialogBase
{
    public OpenMaskFileDialog(OpenMaskFileDialogViewModel model, Window parent = null) : base(model, parent)
    {
        // Template options are applied after the base open options, and the starting directory
        // comes straight from the view model.
        FileDialogs.SetOpenMasksTemplateOptions(this);

        InitialDirectory = model.InitialDirectory;
    }
}
#endregion

#region Namespace: GarraRioViews
internal sealed class OpenTemplateFileDialog : OpenFileDialogBase
{
    public OpenTemplateFileDialog(OpenTemplateFileDialogViewModel model, Window parent = null)
        : base(model, parent)
    {
        FileDialogs.SetOpenSerialDecodingTemplateOptions(this);

        InitialDirectory = model.InitialDirectory;
    }
}
#endregion
