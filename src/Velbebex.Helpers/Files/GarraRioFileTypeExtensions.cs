/*
 * Maps each of the program's file types to its extension and to a short description, and maps a
 * path's extension back to a type. FromPath and WithExtension both build on GetExtension, so its
 * switch is the one place where the extensions are defined.
 */
using System;
using System.IO;

namespace Velbebex.Helpers.Files
{
    /// <summary>File name extensions and descriptions of <see cref="GarraRioFileType"/>.</summary>
    public static class GarraRioFileTypeExtensions
    {
        /// <summary>The extension without the dot, e.g. "csv".</summary>
        public static string GetExtension(this GarraRioFileType type)
        {
            switch (type)
            {
                case GarraRioFileType.Data: return "grdata";
                case GarraRioFileType.Settings: return "grsettings";
                case GarraRioFileType.Csv: return "csv";
                case GarraRioFileType.Text: return "txt";
                case GarraRioFileType.Matlab: return "mat";
                case GarraRioFileType.Png: return "png";
                case GarraRioFileType.Jpeg: return "jpg";
                case GarraRioFileType.Bmp: return "bmp";
                case GarraRioFileType.Gif: return "gif";
                case GarraRioFileType.Pdf: return "pdf";
                // A value with no case here throws. FromPath calls this for every defined enum
                // value, so a new file type needs a case here before FromPath can work.
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>A short English description, e.g. "CSV files".</summary>
        public static string GetDescription(this GarraRioFileType type)
        {
            switch (type)
            {
                case GarraRioFileType.Data: return "GarraRio data files";
                case GarraRioFileType.Settings: return "GarraRio settings files";
                case GarraRioFileType.Csv: return "CSV files";
                case GarraRioFileType.Text: return "Text files";
                case GarraRioFileType.Matlab: return "MATLAB files";
                case GarraRioFileType.Png: return "PNG images";
                case GarraRioFileType.Jpeg: return "JPEG images";
                case GarraRioFileType.Bmp: return "Bitmap images";
                case GarraRioFileType.Gif: return "GIF images";
                case GarraRioFileType.Pdf: return "PDF documents";
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>The type whose extension the path has ("a.CSV" is Csv), or null.</summary>
        public static GarraRioFileType? FromPath(string path)
        {
            // Only the last extension counts, and matching ignores case. For example, photo.JPG
            // gives Jpeg, but photo.jpeg gives null because Jpeg's extension is jpg. A null path
            // is treated as having no extension.
            var extension = Path.GetExtension(path ?? string.Empty).TrimStart('.');
            // Types are tried in the order Enum.GetValues returns them, which is by underlying
            // value, and the first match wins.
            foreach (GarraRioFileType type in Enum.GetValues(typeof(GarraRioFileType)))
            {
                if (string.Equals(type.GetExtension(), extension, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }

            return null;
        }

        /// <summary>The path with the type's extension added unless it already has it.</summary>
        public static string WithExtension(this GarraRioFileType type, string path)
        {
            var extension = "." + type.GetExtension();
            // The check ignores case and looks only at the end of the path. For Csv, report
            // becomes report.csv, report.CSV stays as it is, and report.txt becomes
            // report.txt.csv.
            return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? path : path + extension;
        }
    }
}
