using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// The decoded table of one decoder: rows are packets, columns are Time, Error and the
    /// decoder's fields. Applies the filters, searches, maps values through the lookup template,
    /// formats values (hex, binary, decimal, ASCII) and exports CSV.
    /// </summary>
    public sealed class DecodedTable
    {
        public const string TimeColumn = "Time";
        public const string ErrorColumn = "Error";

        // Replaced whole on each decode, never changed in place: the graph draws it on the render
        // thread while the capture thread decodes.
        private List<SerialPacket> _packets = new List<SerialPacket>();
        private List<string> _columns = new List<string> { TimeColumn, ErrorColumn };

        public event EventHandler Changed;

        public IReadOnlyList<string> Columns => _columns;

        /// <summary>Columns the user hid in the Fields popover.</summary>
        public HashSet<string> HiddenColumns { get; } = new HashSet<string>();

        public IEnumerable<string> VisibleColumns => _columns.Where(c => !HiddenColumns.Contains(c));

        public List<TableFilter> Filters { get; } = new List<TableFilter>();

        public ByteDisplayType DisplayType { get; set; } = ByteDisplayType.Hex;

        /// <summary>Value (as shown in hex, e.g. "0x55", or decimal) to text.</summary>
        public Dictionary<string, string> Lookup { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool LookupEnabled { get; set; }

        public IReadOnlyList<SerialPacket> Packets => _packets;

        public void SetPackets(IEnumerable<string> fieldNames, IEnumerable<SerialPacket> packets)
        {
            _columns = new[] { TimeColumn, ErrorColumn }.Concat(fieldNames).ToList();
            _packets = packets.ToList();
            RaiseChanged();
        }

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Whether a column holds true/false values.</summary>
        public bool IsBoolColumn(string column) =>
            column == ErrorColumn || _packets.Any(p => p.Fields.TryGetValue(column ?? string.Empty, out var v) && v is bool);

        /// <summary>The rows that pass every filter.</summary>
        public IReadOnlyList<SerialPacket> Rows => _packets.Where(p => Filters.All(f => Matches(p, f))).ToList();

        public string Text(SerialPacket packet, string column)
        {
            if (column == TimeColumn) return packet.Start.ToString("0.000000000", CultureInfo.InvariantCulture) + " s";
            if (column == ErrorColumn) return packet.IsError ? "True" : "False";
            if (!packet.Fields.TryGetValue(column, out var value) || value == null) return string.Empty;
            if (value is bool b) return b ? "True" : "False";
            if (value is long l)
            {
                if (LookupEnabled && (Lookup.TryGetValue(Format(l, ByteDisplayType.Hex), out var text) || Lookup.TryGetValue(l.ToString(CultureInfo.InvariantCulture), out text)))
                {
                    return text;
                }

                return column == "Address" ? Format(l, ByteDisplayType.Hex) : Format(l, DisplayType);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string Format(long value, ByteDisplayType type)
        {
            switch (type)
            {
                case ByteDisplayType.Binary:
                    return Convert.ToString(value, 2).PadLeft(8, '0');
                case ByteDisplayType.Decimal:
                    return value.ToString(CultureInfo.InvariantCulture);
                case ByteDisplayType.Ascii:
                    return value >= 32 && value < 127 ? ((char)value).ToString() : "\\x" + value.ToString("X2");
                default:
                    return "0x" + value.ToString("X2");
            }
        }

        public bool Matches(SerialPacket packet, TableFilter filter)
        {
            string text = Text(packet, filter.Column);
            string query = filter.Query ?? string.Empty;
            long? a = ParseNumber(text), q = ParseNumber(query);
            switch (filter.Operator)
            {
                case FilterOperator.Equals:
                    return a.HasValue && q.HasValue ? a == q : string.Equals(text, query, StringComparison.OrdinalIgnoreCase);
                case FilterOperator.NotEquals:
                    return a.HasValue && q.HasValue ? a != q : !string.Equals(text, query, StringComparison.OrdinalIgnoreCase);
                case FilterOperator.Contains:
                    return text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterOperator.GreaterThan:
                    return a.HasValue && q.HasValue && a > q;
                case FilterOperator.LessThan:
                    return a.HasValue && q.HasValue && a < q;
                default:
                    return true;
            }
        }

        /// <summary>Parses "0x55", "01010101b", "85" or a one-character text; null when not a number.</summary>
        public static long? ParseNumber(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return h;
            if (text.Length > 1 && text.EndsWith("b", StringComparison.OrdinalIgnoreCase) && text.Substring(0, text.Length - 1).All(c => c == '0' || c == '1')) return Convert.ToInt64(text.Substring(0, text.Length - 1), 2);
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var d)) return d;
            return null;
        }

        /// <summary>Index (in <see cref="Rows"/>) of the next row after <paramref name="from"/> whose column contains the text; -1 when none.</summary>
        public int Search(string column, string text, int from, bool down)
        {
            var rows = Rows;
            if (rows.Count == 0 || string.IsNullOrEmpty(text)) return -1;
            for (int k = 1; k <= rows.Count; k++)
            {
                int i = ((down ? from + k : from - k) % rows.Count + rows.Count) % rows.Count;
                var cell = Text(rows[i], column);
                var q = ParseNumber(text);
                var v = ParseNumber(cell);
                if ((q.HasValue && v.HasValue && q == v) || cell.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return i;
            }

            return -1;
        }

        /// <summary>Loads a lookup template: lines "value,text" (value hex "0x55" or decimal).</summary>
        public void LoadLookup(TextReader reader)
        {
            Lookup.Clear();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int comma = line.IndexOf(',');
                if (comma <= 0) continue;
                var key = line.Substring(0, comma).Trim();
                var n = ParseNumber(key);
                if (n == null) continue;
                Lookup[Format(n.Value, ByteDisplayType.Hex)] = line.Substring(comma + 1).Trim();
            }

            LookupEnabled = Lookup.Count > 0;
            RaiseChanged();
        }

        /// <summary>Writes a lookup template with every distinct value of the current rows and an empty text.</summary>
        public void WriteLookupTemplate(TextWriter writer)
        {
            writer.WriteLine("Value,Text");
            var values = _packets.SelectMany(p => p.Fields.Values).OfType<long>().Distinct().OrderBy(v => v);
            foreach (var v in values) writer.WriteLine(Format(v, ByteDisplayType.Hex) + ",");
        }

        /// <summary>Writes the visible columns of the filtered rows as CSV.</summary>
        public void ExportCsv(TextWriter writer)
        {
            var columns = VisibleColumns.ToList();
            writer.WriteLine(string.Join(",", columns.Select(Quote)));
            foreach (var row in Rows) writer.WriteLine(string.Join(",", columns.Select(c => Quote(Text(row, c)))));
        }

        private static string Quote(string s) => s.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
    }
}
