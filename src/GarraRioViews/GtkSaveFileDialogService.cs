/*
 * Shows a GTK save dialog for the native file dialog service, starting from the given name and
 * folder with the given file type's filter selected. On OK it stores the chosen path in Filename
 * and the file type that matches the selected filter in FileType. AddFilters adds one filter per
 * file type in array order, which keeps filter positions in step with fileTypes.
 */
using System.Collections.Generic;
using System.Runtime.Versioning;
using Gtk;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Helpers.Files;
using Velbebex.Services.Dialogs;

namespace GarraRioViews;

#nullable enable
internal sealed class GtkSaveFileDialogService : NativeFileDialogServiceBase
{
    protected override Result PlatformSpecificShowNativeSaveDialog(string filename,
        string initialDirectory, GarraRioFileType[] fileTypes, GarraRioFileType fileType)
    {
#pragma warning disable CA1416 // Validate platform compatibility
        // The using declaration disposes the dialog when the method returns, after its filename
        // and filter have been read.
        using var fileDialog =
            new FileChooserDialog("Save File", null, FileChooserAction.Save, "Cancel", 
                    ResponseType.Cancel, "Save", ResponseType.Ok)
            {
                CurrentName = filename
            };

        fileDialog.SetCurrentFolder(initialDirectory);
        AddFilters(fileDialog, fileTypes, fileType);

        var result = fileDialog.Run();

        if (result == (int)ResponseType.Ok)
        {
            Filename = fileDialog.Filename;
            // Filters are added in the same order as fileTypes, so the position of the selected
            // filter picks its type; choosing the second filter yields fileTypes[1].
            FileType = fileTypes[fileDialog.Filters.IndexOf(fileDialog.Filter)];
        }
#pragma warning restore CA1416 // Validate platform compatibility

        // Any response other than Ok, including closing the window, is reported as Cancel.
        return result == (int)ResponseType.Ok ? Result.Ok : Result.Cancel;
    }

    [SupportedOSPlatform("linux")]
    private void AddFilters(IFileChooser fileDialog, IEnumerable<GarraRioFileType> fileTypes, GarraRioFileType fileType)
    {
        foreach (var type in fileTypes)
        {
            var filter = new FileFilter
            {
                IsFloating = false,
                Name = CreateFilterString(type, "{0} (*.{1})")
            };
            // Each filter matches a single extension, so a type with extension "txt" gets the
            // pattern "*.txt".
            filter.AddPattern("*." + type.GetExtension());

            fileDialog.AddFilter(filter);

            // When fileType appears more than once in the list, the last matching filter ends up
            // selected.
            if (type == fileType)
            {
                fileDialog.Filter = filter;
            }
        }
    }
}
