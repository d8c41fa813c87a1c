using System.Collections.Generic;

namespace Velbebex.Interfaces.Helpers
{
    /// <summary>Writes the decoded tables of named serial decoders to CSV files.</summary>
    public interface IDecodedDataExporter
    {
        /// <summary>The names of the decoders that can be exported.</summary>
        IEnumerable<string> DecoderNames { get; }

        /// <summary>
        /// Writes the named decoders' tables to <paramref name="location"/>: one decoder to that
        /// file, several to "&lt;file&gt; - &lt;decoder&gt;.csv" beside it. False when none was written.
        /// </summary>
        bool Export(IReadOnlyList<string> decoderNames, string location);
    }
}
