/*
 * Holds the main window's layout choices in memory and mirrors them to a key=value text file. The
 * constructor and each assignment to SettingsFile read the file. A property setter that really
 * changes a value writes the whole file and then raises that property's event with the new value.
 * Load and Save run under one lock. A missing or unreadable file keeps the current values, and a
 * failed write is only traced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// The main window's layout settings: panel position and behaviour, options panel opacity and
    /// the maximised state. They are kept in a small key=value file between runs.
    /// </summary>
    public sealed class LayoutPreferences
    {
        /// <summary>
        /// Lazy creates the shared instance on first access to Instance, once even under concurrent
        /// access; the public constructor can still make further instances that read and write the
        /// same file.
        /// </summary>
        private static readonly Lazy<LayoutPreferences> _instance = new Lazy<LayoutPreferences>(() => new LayoutPreferences());
        private readonly object _sync = new object();
        /// <summary>
        /// These field values stand whenever the file is missing, unreadable or lacks a parsable
        /// entry for the key.
        /// </summary>
        private PanelPosition _panelsPosition = PanelPosition.Left_Vertical;
        private PanelBehaviour _panelsBehaviour = PanelBehaviour.Embedded;
        private double _optionsPanelOpacity = 1.0;
        private bool _maximized;
        private string _settingsFile;

        public LayoutPreferences()
        {
            // Builds a per-user path under the application-data folder; Load then overwrites the
            // defaults with what the file holds.
            _settingsFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio", "Layout.txt");
            Load();
        }

        public static LayoutPreferences Instance => _instance.Value;

        public event Action<PanelPosition> PanelsPositionChanged;
        public event Action<PanelBehaviour> PanelsBehaviourChanged;
        public event Action<double> OptionsPanelOpacityChanged;
        public event Action<bool> MaximizedChanged;

        /// <summary>The file the settings are kept in. Setting it reloads them from there.</summary>
        public string SettingsFile
        {
            get => _settingsFile;
            // Load does not reset the fields first, so keys absent from the new file keep their
            // earlier values; values changed by this reload raise no events and nothing is saved.
            set
            {
                _settingsFile = value;
                Load();
            }
        }

        public PanelPosition PanelsPosition
        {
            get => _panelsPosition;
            set
            {
                // An equal value returns before Save, so setting the same value again neither
                // rewrites the file nor raises the event.
                if (_panelsPosition == value) return;
                _panelsPosition = value;
                // The file is written before the event, so handlers run after the new value is on
                // disk (or the write failed and was traced).
                Save();
                PanelsPositionChanged?.Invoke(value);
            }
        }

        public PanelBehaviour PanelsBehaviour
        {
            get => _panelsBehaviour;
            set
            {
                if (_panelsBehaviour == value) return;
                _panelsBehaviour = value;
                Save();
                PanelsBehaviourChanged?.Invoke(value);
            }
        }

        /// <summary>Opacity of the options panel, from 0.1 to 1.</summary>
        public double OptionsPanelOpacity
        {
            get => _optionsPanelOpacity;
            set
            {
                // Clamping comes before the comparison: 5 becomes 1.0 and 0 becomes 0.1, and if
                // the stored value is already 1.0, setting 5 does nothing.
                value = Math.Max(0.1, Math.Min(1.0, value));
                if (_optionsPanelOpacity.Equals(value)) return;
                _optionsPanelOpacity = value;
                Save();
                OptionsPanelOpacityChanged?.Invoke(value);
            }
        }

        public bool Maximized
        {
            get => _maximized;
            set
            {
                if (_maximized == value) return;
                _maximized = value;
                Save();
                MaximizedChanged?.Invoke(value);
            }
        }

        private void Load()
        {
            lock (_sync)
            {
                Dictionary<string, string> values;
                try
                {
                    // When there is no file, the method returns and the in-memory values stay as
                    // they are.
                    if (!File.Exists(_settingsFile)) return;
                    // Each line is split at its first '=' only, so "a=b=c" gives key "a" and value
                    // "b=c"; lines without '=' are dropped, keys and values are trimmed, and when
                    // a key repeats, its last line wins.
                    values = File.ReadAllLines(_settingsFile)
                        .Select(l => l.Split(new[] { '=' }, 2))
                        .Where(p => p.Length == 2)
                        .GroupBy(p => p[0].Trim())
                        .ToDictionary(g => g.Key, g => g.Last()[1].Trim());
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // Only I/O and access errors are swallowed here, and they leave every field
                    // unchanged; other exceptions leave this method.
                    return;
                }

                if (values.TryGetValue(nameof(PanelsPosition), out var s) && Enum.TryParse(s, out PanelPosition position))
                    _panelsPosition = position;
                if (values.TryGetValue(nameof(PanelsBehaviour), out s) && Enum.TryParse(s, out PanelBehaviour behaviour))
                    _panelsBehaviour = behaviour;
                // Invariant culture matches the way Save writes the number, so "0.5" reads the
                // same in any locale; the value is clamped as in the setter.
                if (values.TryGetValue(nameof(OptionsPanelOpacity), out s)
                    && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var opacity))
                    _optionsPanelOpacity = Math.Max(0.1, Math.Min(1.0, opacity));
                if (values.TryGetValue(nameof(Maximized), out s) && bool.TryParse(s, out var maximized))
                    _maximized = maximized;
            }
        }

        private void Save()
        {
            lock (_sync)
            {
                try
                {
                    // GetDirectoryName gives null or empty for a bare file name, and in that case
                    // no folder is created.
                    var directory = Path.GetDirectoryName(_settingsFile);
                    if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                    // The file is rewritten in full each time, always with these four lines, each
                    // in the same form that Load parses.
                    File.WriteAllLines(_settingsFile, new[]
                    {
                        $"{nameof(PanelsPosition)}={_panelsPosition}",
                        $"{nameof(PanelsBehaviour)}={_panelsBehaviour}",
                        $"{nameof(OptionsPanelOpacity)}={_optionsPanelOpacity.ToString(CultureInfo.InvariantCulture)}",
                        $"{nameof(Maximized)}={_maximized}",
                    });
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // After a failed write the new value stays in memory and the setter still
                    // raises its event.
                    System.Diagnostics.Trace.WriteLine("Layout settings could not be saved: " + e.Message);
                }
            }
        }
    }
}
