/*
 * Holds the list of selectable probes and keeps the custom ones in a tab-separated text file. The
 * constructor adds the fixed built-in probes, then loads the file, skipping any line whose id is
 * already listed. AddOrUpdate and Delete change the collection and rewrite the whole file through
 * Save, while AddLoaded only lists a probe. The group tag decides persistence: only CustomProbes
 * entries are written. ToLine and FromLine are the one-line text form shared by the file and other
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.Probes;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// The probes the user can pick: the built-in ones plus the custom probes, which persist in
    /// probes.txt in the settings folder (ApplicationData/GarraRio).
    /// </summary>
    public class ProbeLibrary
    {
        private readonly string _filePath;

        public ProbeLibrary()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio", "probes.txt"))
        {
        }

        public ProbeLibrary(string filePath)
        {
            _filePath = filePath;
            // Built-ins go in before Load, so a file line that reuses a built-in id is skipped
            // rather than listed twice.
            foreach (var probe in BuiltInProbes()) Probes.Add(probe);
            Load();
        }

        /// <summary>Every probe, built-in first, then custom probes, then probes loaded from files.</summary>
        public ObservableCollection<ProbeDefinition> Probes { get; } = new ObservableCollection<ProbeDefinition>();

        /// <summary>
        /// The constructor always adds x1, and Delete refuses built-in probes, so this lookup finds
        /// it.
        /// </summary>
        public ProbeDefinition DefaultProbe => Probes.First(p => p.Id == "x1");

        public ProbeDefinition Find(string id) => Probes.FirstOrDefault(p => p.Id == id);

        public static IEnumerable<ProbeDefinition> BuiltInProbes()
        {
            yield return BuiltIn("x1", "x1", "x1", "V", HardwareGroup.X1, ProbeScaling.Gain(1));
            yield return BuiltIn("x10", "x10", "x10", "V", HardwareGroup.X10, ProbeScaling.Gain(10));
            yield return BuiltIn("x100", "x100", "x100", "V", HardwareGroup.X100, ProbeScaling.Gain(100));
            // Gains turn probe-tip volts into the probe's unit. At 100 mV/A one volt is 10 A, so
            // the gain is 10; at 1 mV/A the gain is 1000.
            var clamp = BuiltIn("clamp20A", "Current clamp 20 A (100 mV/A)", "20 A", "A", HardwareGroup.CurrentClamp, ProbeScaling.Gain(10));
            clamp.HasKFactor = true;
            yield return clamp;
            var clamp600 = BuiltIn("clamp600A", "Current clamp 600 A (1 mV/A)", "600 A", "A", HardwareGroup.CurrentClamp, ProbeScaling.Gain(1000));
            clamp600.HasKFactor = true;
            yield return clamp600;
            // The linear scaling maps 0.5 V to 0 bar and 4.5 V to 34 bar, which is 8.5 bar per
            // volt.
            var pressure = BuiltIn("pressure", "Pressure transducer (0.5–4.5 V = 0–34 bar)", "34 bar", "bar", HardwareGroup.Pressure,
                new LinearProbeScaling(8.5, -4.25));
            yield return pressure;
            var ht = BuiltIn("htPickup", "HT pickup", "HT", "V", HardwareGroup.HtPickup, ProbeScaling.Gain(10000));
            ht.Coupling = Coupling.Dc1M;
            yield return ht;
            yield return BuiltIn("accelerometer", "Accelerometer (100 mV/g)", "Accel", "g", HardwareGroup.Accelerometer, ProbeScaling.Gain(10));
        }

        private static ProbeDefinition BuiltIn(string id, string name, string shortName, string unit, HardwareGroup hardware, ProbeScaling scaling) =>
            new ProbeDefinition
            {
                Id = id,
                Name = name,
                ShortName = shortName,
                Unit = unit,
                Group = ProbeGroup.BuiltInProbes,
                HardwareGroup = hardware,
                Scaling = scaling,
                IsBuiltIn = true
            };

        /// <summary>Adds a custom probe (or replaces the one with the same id) and saves the library.</summary>
        public void AddOrUpdate(ProbeDefinition probe)
        {
            if (probe == null || probe.IsBuiltIn) return;
            // A probe without an id gets a new 32-hex-digit GUID so later updates can match it.
            if (string.IsNullOrEmpty(probe.Id)) probe.Id = Guid.NewGuid().ToString("N");
            // The group is forced to CustomProbes so Save writes the probe, even one that was
            // listed as loaded.
            probe.Group = ProbeGroup.CustomProbes;
            var index = Probes.ToList().FindIndex(p => p.Id == probe.Id);
            if (index >= 0) Probes[index] = probe;
            else Probes.Add(probe);
            Save();
        }

        /// <summary>Adds a probe that came with a loaded file; it is listed but not saved.</summary>
        public void AddLoaded(ProbeDefinition probe)
        {
            // An id that is already listed, built-in or custom, wins. The LoadedProbe group keeps
            // this probe out of Save.
            if (probe == null || Find(probe.Id) != null) return;
            probe.Group = ProbeGroup.LoadedProbe;
            Probes.Add(probe);
        }

        public bool Delete(ProbeDefinition probe)
        {
            // Nothing is saved when the probe is not in the collection.
            if (probe == null || probe.IsBuiltIn || !Probes.Remove(probe)) return false;
            Save();
            return true;
        }

        /// <summary>Writes the custom probes, one a line, fields separated by tabs.</summary>
        public void Save()
        {
            try
            {
                var dir = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                var sb = new StringBuilder();
                foreach (var p in Probes.Where(p => p.Group == ProbeGroup.CustomProbes))
                {
                    sb.Append(ToLine(p));
                    sb.Append('\n');
                }

                // The whole file is rewritten. IO and access errors are swallowed, so afterwards
                // the in-memory list can differ from the file.
                File.WriteAllText(_filePath, sb.ToString(), Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void Load()
        {
            // A missing or unreadable file adds nothing beyond the built-in probes.
            if (!File.Exists(_filePath)) return;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(_filePath, Encoding.UTF8);
            }
            catch (IOException)
            {
                return;
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }

            foreach (var line in lines)
            {
                var probe = FromLine(line);
                // Malformed lines and repeated ids are skipped, so the first line with a given id
                // wins.
                if (probe != null && Find(probe.Id) == null) Probes.Add(probe);
            }
        }

        /// <summary>A probe as one line of tab-separated fields (the library file's and the data files' form).</summary>
        public static string ToLine(ProbeDefinition p) =>
            string.Join("\t",
                Escape(p.Id), Escape(p.Name), Escape(p.ShortName), Escape(p.Unit), p.HardwareGroup.ToString(),
                p.Scaling?.Serialize() ?? string.Empty,
                p.LowCutoffFrequency.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
                Escape(p.SoftwareFilter), p.AutoRange ? "1" : "0",
                p.Coupling?.ToString() ?? string.Empty, p.BandwidthLimit ? "1" : "0");

        /// <summary>The custom probe a line of <see cref="ToLine"/> describes, or null when the line is not one.</summary>
        public static ProbeDefinition FromLine(string line)
        {
            // Fields by position are id, name, short name, unit, hardware group, scaling, low
            // cutoff, software filter, auto range, coupling and bandwidth limit. The first six are
            // required, and a scaling that does not deserialize rejects the line.
            var f = (line ?? string.Empty).Split('\t');
            if (f.Length < 6) return null;
            var scaling = ProbeScaling.Deserialize(f[5]);
            if (scaling == null) return null;
            // An unknown hardware group name falls back to Custom, and the probe is always tagged
            // CustomProbes.
            var probe = new ProbeDefinition
            {
                Id = Unescape(f[0]),
                Name = Unescape(f[1]),
                ShortName = Unescape(f[2]),
                Unit = Unescape(f[3]),
                HardwareGroup = Enum.TryParse<HardwareGroup>(f[4], out var hg) ? hg : HardwareGroup.Custom,
                Scaling = scaling,
                Group = ProbeGroup.CustomProbes
            };
            // Later fields are read only when present, so a six-field line loads with defaults for
            // the rest. An unparseable cutoff or coupling is ignored.
            if (f.Length > 6 && double.TryParse(f[6], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lc))
                probe.LowCutoffFrequency = lc;
            if (f.Length > 7) probe.SoftwareFilter = Unescape(f[7]);
            if (f.Length > 8) probe.AutoRange = f[8] == "1";
            if (f.Length > 9 && Enum.TryParse<Coupling>(f[9], out var c)) probe.Coupling = c;
            if (f.Length > 10) probe.BandwidthLimit = f[10] == "1";
            return probe;
        }

        /// <summary>
        /// Backslashes are doubled first so the escapes added for tab and newline are not doubled
        /// again. With tabs and newlines escaped, each probe stays one line of fields.
        /// </summary>
        private static string Escape(string s) => (s ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                // A backslash takes the next character: t and n become tab and newline, and any
                // other character is kept, so a doubled backslash becomes one. A trailing lone
                // backslash is kept.
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
                }
                else sb.Append(s[i]);
            }

            return sb.ToString();
        }
    }
}
