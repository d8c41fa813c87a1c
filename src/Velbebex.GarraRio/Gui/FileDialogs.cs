using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;

namespace Velbebex.GarraRio.Gui
{
    /// <summary>The settings the program's file dialogs share; each call overrides what it sets.</summary>
    public static class FileDialogs
    {
        /// <summary>The settings of every file dialog: existing paths and valid names only.</summary>
        public static void SetCommonOptions(IFileDialog dialog)
        {
            dialog.CheckPathExists = true;
            dialog.DereferenceLinks = true;
            dialog.ValidateNames = true;
            dialog.RestoreDirectory = true;
        }

        /// <summary>A save dialog with the given filter, asking before an overwrite.</summary>
        public static void SetSaveOptions(ISaveFileDialog dialog, string filter, string initialDirectory = null)
        {
            dialog.AddExtension = true;
            dialog.CheckFileExists = false;
            dialog.OverwritePrompt = true;
            dialog.CreatePrompt = false;
            SetFilter(dialog, string.IsNullOrEmpty(filter) ? SaveFilters.Generic : filter);
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }
        }

        /// <summary>An open dialog for existing files; the filter is kept unless one is given.</summary>
        public static void SetOpenOptions(IOpenFileDialog dialog, string filter = null)
        {
            dialog.CheckFileExists = true;
            dialog.AddExtension = false;
            if (!string.IsNullOrEmpty(filter))
            {
                SetFilter(dialog, filter);
            }
        }

        /// <summary>An open dialog for mask files.</summary>
        public static void SetOpenMasksTemplateOptions(IOpenFileDialog dialog) => SetOpenOptions(dialog, SaveFilters.Masks);

        /// <summary>An open dialog for serial decoding templates.</summary>
        public static void SetOpenSerialDecodingTemplateOptions(IOpenFileDialog dialog) =>
            SetOpenOptions(dialog, SaveFilters.SerialDecodingTemplates);

        /// <summary>Sets the filter, chooses its first pair and takes the default extension from it.</summary>
        private static void SetFilter(IFileDialog dialog, string filter)
        {
            dialog.Filter = filter;
            dialog.FilterIndex = 1;
            var parts = filter.Split('|');
            var pattern = parts.Length > 1 ? parts[1].Split(';')[0].Trim() : string.Empty;
            var dot = pattern.LastIndexOf('.');
            var extension = dot >= 0 ? pattern.Substring(dot + 1) : string.Empty;
            dialog.DefaultExt = extension.IndexOf('*') >= 0 ? string.Empty : extension;
        }
    }
}
