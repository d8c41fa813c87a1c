using System;
using System.Collections.Generic;
using System.Globalization;
using Velbebex.Services.Analytics;
using Velbebex.Services.Layouts;
using Velbebex.Services.Themes;

namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>
    /// The user's preferences, kept in Preferences.txt in the settings folder: the start-up
    /// behaviour, usage statistics (which gate <see cref="AnalyticsReporter"/>), the theme (applied
    /// to <see cref="Theme.Instance"/>), the trace line thickness the graph renderer draws with,
    /// the language, the keyboard shortcut configuration, the measurement system and the notices
    /// already answered. Panel behaviour and position are kept by <see cref="LayoutPreferences"/>.
    /// </summary>
    public sealed class PreferencesModel
    {
        public const int MinLineThickness = 1;
        public const int MaxLineThickness = 5;

        /// <summary>The start-up choices: a new session, the last settings, or the last file.</summary>
        public static readonly IReadOnlyList<string> StartUpChoices = new[] { "Default", "LastSettings", "LastFile" };

        private static readonly Lazy<PreferencesModel> _instance = new Lazy<PreferencesModel>(() => new PreferencesModel());
        private readonly object _sync = new object();
        private string _file;
        private string _startUp = "Default";
        private bool _usageStatistics;
        private bool _usageStatisticsNoticeShown;
        private ThemeSetting _theme = ThemeSetting.Default;
        private int _lineThickness = 1;
        private string _language = "en";
        private string _shortcutConfiguration = "Default";
        private string _measurementSystem = "Default";
        private bool _feedbackDoNotShowAgain;
        private string _lastFile = string.Empty;

        public PreferencesModel() : this(null)
        {
        }

        /// <param name="file">The preferences file; null takes Preferences.txt in the settings folder.</param>
        public PreferencesModel(string file)
        {
            _file = file;
            Load();
        }

        public static PreferencesModel Instance => _instance.Value;

        /// <summary>Raised with the name of the preference after it changed.</summary>
        public event Action<string> Changed;

        /// <summary>The preferences file; setting it reloads the preferences from it.</summary>
        public string File
        {
            get => _file ?? SettingsFolder.File("Preferences.txt");
            set
            {
                _file = value;
                Load();
            }
        }

        public string StartUp
        {
            get => _startUp;
            set => Set(ref _startUp, string.IsNullOrEmpty(value) ? "Default" : value, nameof(StartUp));
        }

        /// <summary>Whether usage statistics are shared; it switches the analytics stand-in.</summary>
        public bool UsageStatistics
        {
            get => _usageStatistics;
            set
            {
                if (Set(ref _usageStatistics, value, nameof(UsageStatistics))) ApplyUsageStatistics();
            }
        }

        /// <summary>Whether the usage statistics notice has been shown and answered.</summary>
        public bool UsageStatisticsNoticeShown
        {
            get => _usageStatisticsNoticeShown;
            set => Set(ref _usageStatisticsNoticeShown, value, nameof(UsageStatisticsNoticeShown));
        }

        public ThemeSetting Theme
        {
            get => _theme;
            set
            {
                if (Set(ref _theme, value, nameof(Theme))) ApplyTheme();
            }
        }

        /// <summary>The width in pixels of the traces on the graph, 1 to 5.</summary>
        public int TraceLineThickness
        {
            get => _lineThickness;
            set => Set(ref _lineThickness, Math.Max(MinLineThickness, Math.Min(MaxLineThickness, value)), nameof(TraceLineThickness));
        }

        /// <summary>The language code of the user interface, e.g. "en".</summary>
        public string Language
        {
            get => _language;
            set => Set(ref _language, string.IsNullOrEmpty(value) ? "en" : value, nameof(Language));
        }

        /// <summary>The name of the chosen keyboard shortcut configuration.</summary>
        public string ShortcutConfiguration
        {
            get => _shortcutConfiguration;
            set => Set(ref _shortcutConfiguration, string.IsNullOrEmpty(value) ? "Default" : value, nameof(ShortcutConfiguration));
        }

        /// <summary>The measurement system the measurements are shown in: Default, Metric or Imperial.</summary>
        public string MeasurementSystem
        {
            get => _measurementSystem;
            set => Set(ref _measurementSystem, string.IsNullOrEmpty(value) ? "Default" : value, nameof(MeasurementSystem));
        }

        /// <summary>Whether the feedback prompt is not to be shown again.</summary>
        public bool FeedbackDoNotShowAgain
        {
            get => _feedbackDoNotShowAgain;
            set => Set(ref _feedbackDoNotShowAgain, value, nameof(FeedbackDoNotShowAgain));
        }

        /// <summary>The last file saved or opened, which the "LastFile" start-up opens.</summary>
        public string LastFile
        {
            get => _lastFile;
            set => Set(ref _lastFile, value ?? string.Empty, nameof(LastFile));
        }

        /// <summary>Reads the preferences file again and applies what it holds.</summary>
        public void Load()
        {
            lock (_sync)
            {
                var values = KeyValueFile.Read(File);
                if (values.TryGetValue(nameof(StartUp), out var s) && s.Length > 0) _startUp = s;
                if (values.TryGetValue(nameof(UsageStatistics), out s) && bool.TryParse(s, out var b)) _usageStatistics = b;
                if (values.TryGetValue(nameof(UsageStatisticsNoticeShown), out s) && bool.TryParse(s, out b)) _usageStatisticsNoticeShown = b;
                if (values.TryGetValue(nameof(Theme), out s) && Enum.TryParse(s, out ThemeSetting theme)) _theme = theme;
                if (values.TryGetValue(nameof(TraceLineThickness), out s)
                    && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var thickness))
                    _lineThickness = Math.Max(MinLineThickness, Math.Min(MaxLineThickness, thickness));
                if (values.TryGetValue(nameof(Language), out s) && s.Length > 0) _language = s;
                if (values.TryGetValue(nameof(ShortcutConfiguration), out s) && s.Length > 0) _shortcutConfiguration = s;
                if (values.TryGetValue(nameof(MeasurementSystem), out s) && s.Length > 0) _measurementSystem = s;
                if (values.TryGetValue(nameof(FeedbackDoNotShowAgain), out s) && bool.TryParse(s, out b)) _feedbackDoNotShowAgain = b;
                if (values.TryGetValue(nameof(LastFile), out s)) _lastFile = s;
            }

            ApplyUsageStatistics();
            ApplyTheme();
        }

        private bool Set<T>(ref T field, T value, string name)
        {
            lock (_sync)
            {
                if (EqualityComparer<T>.Default.Equals(field, value)) return false;
                field = value;
                Save();
            }

            Changed?.Invoke(name);
            return true;
        }

        private void Save()
        {
            KeyValueFile.Write(File, new Dictionary<string, string>
            {
                { nameof(StartUp), _startUp },
                { nameof(UsageStatistics), _usageStatistics.ToString() },
                { nameof(UsageStatisticsNoticeShown), _usageStatisticsNoticeShown.ToString() },
                { nameof(Theme), _theme.ToString() },
                { nameof(TraceLineThickness), _lineThickness.ToString(CultureInfo.InvariantCulture) },
                { nameof(Language), _language },
                { nameof(ShortcutConfiguration), _shortcutConfiguration },
                { nameof(MeasurementSystem), _measurementSystem },
                { nameof(FeedbackDoNotShowAgain), _feedbackDoNotShowAgain.ToString() },
                { nameof(LastFile), _lastFile },
            });
        }

        private void ApplyUsageStatistics()
        {
            try
            {
                AnalyticsReporter.UsageStatisticsEnabled = _usageStatistics;
            }
            catch (InvalidOperationException)
            {
                // No analytics set up (e.g. in a headless run): nothing to switch.
            }
        }

        private void ApplyTheme()
        {
            if (!Velbebex.Services.Themes.Theme.Instance.IsDisposed)
            {
                Velbebex.Services.Themes.Theme.Instance.CurrentTheme = _theme;
            }
        }
    }
}
