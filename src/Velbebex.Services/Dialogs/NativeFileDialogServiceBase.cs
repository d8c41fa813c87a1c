using System;
using System.IO;
using System.Linq;
using Velbebex.Helpers.Files;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// Checks the arguments of a native save dialog and keeps its answer; a toolkit shows the
    /// dialog in <see cref="PlatformSpecificShowNativeSaveDialog"/> and sets Filename and FileType.
    /// </summary>
    public abstract class NativeFileDialogServiceBase : INativeFileDialogService
    {
        public string Filename { get; protected set; }

        public GarraRioFileType FileType { get; protected set; }

        public Result ShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] fileTypes, GarraRioFileType fileType)
        {
            if (fileTypes == null || fileTypes.Length == 0)
            {
                throw new ArgumentException("At least one file type is needed.", nameof(fileTypes));
            }

            if (!fileTypes.Contains(fileType))
            {
                fileType = fileTypes[0];
            }

            if (string.IsNullOrEmpty(initialDirectory) || !Directory.Exists(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            Filename = null;
            FileType = fileType;
            var result = PlatformSpecificShowNativeSaveDialog(filename ?? string.Empty, initialDirectory, fileTypes, fileType);
            if (result == Result.Ok && Filename != null)
            {
                Filename = FileType.WithExtension(Filename);
            }

            return result;
        }

        /// <summary>Shows the dialog; sets <see cref="Filename"/> and <see cref="FileType"/> on Ok.</summary>
        protected abstract Result PlatformSpecificShowNativeSaveDialog(string filename, string initialDirectory,
            GarraRioFileType[] fileTypes, GarraRioFileType fileType);

        /// <summary>The filter text of a type: <paramref name="format"/> with {0} the description and {1} the extension.</summary>
        protected static string CreateFilterString(GarraRioFileType type, string format)
        {
            return string.Format(format, type.GetDescription(), type.GetExtension());
        }
    }
}
