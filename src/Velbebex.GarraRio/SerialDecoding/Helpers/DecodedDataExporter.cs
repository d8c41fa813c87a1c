/*
 * Writes the decoded tables of chosen decoders from the shared serial decoding model to CSV files,
 * one file per decoder. Every file name is derived from a single location the caller gives. The
 * model is read at each call, so decoders added later are exported too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.Interfaces.Helpers;

namespace Velbebex.GarraRio.SerialDecoding.Helpers
{
    /// <summary>
    /// Exports the decoded tables of the serial decoding model by decoder name, with the same CSV
    /// as the table's Export button (visible columns of the filtered rows).
    /// </summary>
    public sealed class DecodedDataExporter : IDecodedDataExporter
    {
        private readonly SerialDecodingModel _model;

        public DecodedDataExporter(SerialDecodingModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Each read builds a new list, so it reflects the decoders present at that moment.
        /// </summary>
        public IEnumerable<string> DecoderNames => _model.Decoders.Select(d => d.Name).ToList();

        public bool Export(IReadOnlyList<string> decoderNames, string location)
        {
            if (decoderNames == null || string.IsNullOrWhiteSpace(location))
            {
                return false;
            }

            // Decoder names are matched exactly and names that are not found are ignored. False
            // comes back only when none of the names match.
            var decoders = _model.Decoders.Where(d => decoderNames.Contains(d.Name)).ToList();
            if (decoders.Count == 0)
            {
                return false;
            }

            string directory = Path.GetDirectoryName(Path.GetFullPath(location)) ?? string.Empty;
            string baseName = Path.GetFileNameWithoutExtension(location);
            string extension = Path.GetExtension(location);
            if (string.IsNullOrEmpty(extension))
            {
                extension = ".csv";
            }

            foreach (var decoder in decoders)
            {
                // A single decoder keeps the given name, while several get their decoder name
                // appended. For example, out/run.txt with decoders UART and SPI/1 gives run -
                // UART.txt and run - SPI_1.txt, and out/run with one decoder gives run.csv.
                string path = decoders.Count == 1
                    ? Path.Combine(directory, baseName + extension)
                    : Path.Combine(directory, baseName + " - " + MakeSafe(decoder.Name) + extension);
                // An existing file at the path is overwritten. An I/O error propagates out of the
                // loop and leaves the files already written in place.
                using (var writer = new StreamWriter(path))
                {
                    decoder.Table.ExportCsv(writer);
                }
            }

            return true;
        }

        private static string MakeSafe(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => Array.IndexOf(invalid, c) >= 0 ? '_' : c).ToArray());
        }
    }
}
