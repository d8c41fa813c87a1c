using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Tracer;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// The headless batch conversion: "BatchConvert &lt;input files&gt; &lt;format&gt;" converts each
    /// saved data file to CSV ("csv") or text ("txt" or "text") beside it. It reads and writes
    /// files only, so it needs no window or main loop.
    /// </summary>
    public static class BatchConverter
    {
        /// <summary>
        /// Converts the files the arguments name (the first argument is the command). Returns
        /// false when the arguments are wrong or any input fails; the other inputs are still converted.
        /// </summary>
        public static bool Run(string[] args)
        {
            var list = (args ?? new string[0]).ToList();
            if (list.Count > 0 && string.Equals(list[0], "BatchConvert", StringComparison.OrdinalIgnoreCase)) list.RemoveAt(0);
            if (list.Count < 2)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Usage: BatchConvert <input files> <csv|txt>", "Files");
                return false;
            }

            if (!TryFormat(list[list.Count - 1], out var type))
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, "Unknown batch conversion format: " + list[list.Count - 1], "Files");
                return false;
            }

            var ok = true;
            foreach (var input in list.Take(list.Count - 1))
            {
                try
                {
                    var written = Convert(input, type);
                    ReactiveTracer.WriteLine(TraceLevel.Info, $"Converted {input} to {string.Join(", ", written)}", "Files");
                }
                catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is FormatException || e is OverflowException)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Error, $"Batch conversion of {input} failed: {e.Message}", "Files");
                    ok = false;
                }
            }

            return ok;
        }

        /// <summary>Converts one data file; returns the files written (one per buffer).</summary>
        public static IReadOnlyList<string> Convert(string input, GarraRioFileType type)
        {
            if (!File.Exists(input)) throw new FileNotFoundException("Input file not found: " + input, input);
            var file = WaveformFileFormat.Load(input);
            if (file.Buffers.Count == 0) throw new InvalidDataException("No buffers in " + input);
            var output = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(input)) ?? string.Empty, Path.GetFileNameWithoutExtension(input));
            var paths = FilesModel.OutputPaths(output, type, file.Buffers.Count);
            for (int i = 0; i < paths.Count; i++)
            {
                if (type == GarraRioFileType.Csv) SampleExport.WriteCsv(paths[i], file.Buffers[i]);
                else SampleExport.WriteText(paths[i], file.Buffers[i]);
            }

            return paths;
        }

        private static bool TryFormat(string text, out GarraRioFileType type)
        {
            switch ((text ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant())
            {
                case "csv":
                    type = GarraRioFileType.Csv;
                    return true;
                case "txt":
                case "text":
                    type = GarraRioFileType.Text;
                    return true;
                default:
                    type = GarraRioFileType.Csv;
                    return false;
            }
        }
    }
}
