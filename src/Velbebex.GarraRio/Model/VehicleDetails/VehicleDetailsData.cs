using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.VehicleDetails
{
    /// <summary>
    /// The details of one vehicle as named text fields (see <see cref="VehicleDetailsFields"/>),
    /// the form they are kept in, saved in waveform files and listed as recent vehicles.
    /// </summary>
    public sealed class VehicleDetailsData
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.Ordinal);

        public VehicleDetailsData()
        {
        }

        public VehicleDetailsData(IEnumerable<KeyValuePair<string, string>> values)
        {
            foreach (var pair in values) this[pair.Key] = pair.Value;
        }

        /// <summary>The field's text; empty when it is not set. Setting empty text clears it.</summary>
        public string this[string field]
        {
            get => _values.TryGetValue(field, out var value) ? value : string.Empty;
            set
            {
                if (string.IsNullOrWhiteSpace(value)) _values.Remove(field);
                else _values[field] = value.Trim();
            }
        }

        /// <summary>The fields that are set.</summary>
        public IReadOnlyDictionary<string, string> Values => _values;

        public bool IsEmpty => _values.Count == 0;

        public VehicleDetailsData Clone() => new VehicleDetailsData(_values);

        /// <summary>A short name for lists, e.g. "Ford Focus 2012".</summary>
        public string DisplayName
        {
            get
            {
                var parts = new[] { this[VehicleDetailsFields.Make], this[VehicleDetailsFields.Model], this[VehicleDetailsFields.Year] }
                    .Where(p => p.Length > 0).ToList();
                if (parts.Count == 0 && this[VehicleDetailsFields.VehicleId].Length > 0) parts.Add(this[VehicleDetailsFields.VehicleId]);
                return string.Join(" ", parts);
            }
        }

        /// <summary>One line: field=value pairs joined by ';' with ';' and '=' escaped.</summary>
        public string Serialize() =>
            string.Join(";", _values.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));

        public static VehicleDetailsData Deserialize(string line)
        {
            var data = new VehicleDetailsData();
            foreach (var part in SplitUnescaped(line ?? string.Empty, ';'))
            {
                var pair = SplitUnescaped(part, '=');
                if (pair.Count == 2) data[Unescape(pair[0])] = Unescape(pair[1]);
            }

            return data;
        }

        public bool SameAs(VehicleDetailsData other) =>
            other != null && _values.Count == other._values.Count && _values.All(p => other[p.Key] == p.Value);

        private static string Escape(string s) => s.Replace("%", "%25").Replace(";", "%3B").Replace("=", "%3D").Replace("\n", "%0A").Replace("\r", "%0D");

        private static string Unescape(string s) => s.Replace("%0D", "\r").Replace("%0A", "\n").Replace("%3D", "=").Replace("%3B", ";").Replace("%25", "%");

        private static List<string> SplitUnescaped(string s, char separator) =>
            s.Split(separator).Where(p => p.Length > 0 || separator == '=').ToList();
    }
}
