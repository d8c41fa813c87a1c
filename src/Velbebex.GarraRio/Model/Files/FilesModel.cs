using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.IoC;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// Saving and opening captures: the program's own data file (settings, buffers, vehicle
    /// details, notes and text annotations), settings files, CSV and text exports of the samples; the notes kept
    /// with the capture; and the recent files (kept in RecentFiles.txt in the settings folder).
    /// </summary>
    public sealed class FilesModel
    {
        public const int MaxRecentFiles = 10;

        /// <summary>The types a capture can be saved as, in the order the save dialog lists them.</summary>
        public static readonly IReadOnlyList<GarraRioFileType> SaveTypes =
            new[] { GarraRioFileType.Data, GarraRioFileType.Settings, GarraRioFileType.Csv, GarraRioFileType.Text };

        private static readonly Lazy<FilesModel> _instance = new Lazy<FilesModel>(() => new FilesModel());
        private readonly object _sync = new object();
        private CaptureSession _session;
        private string _notes = string.Empty;
        private List<string> _recent;

        public static FilesModel Instance => _instance.Value;

        /// <summary>Raised after the notes changed.</summary>
        public event Action NotesChanged;

        /// <summary>Raised after the recent files changed.</summary>
        public event Action RecentFilesChanged;

        /// <summary>Raised with the path after a file was opened.</summary>
        public event Action<string> FileOpened;

        /// <summary>Raised with a file's content that CreateFile made, so other areas add their settings (e.g. the channels' probes).</summary>
        public event Action<WaveformFile> ContentCreated;

        /// <summary>Raised with a file's content after Apply put it into the capture, so other areas read their settings.</summary>
        public event Action<WaveformFile> ContentApplied;

        /// <summary>Raised with the text annotations of a file opened, which replace the graph's.</summary>
        public event Action<IReadOnlyList<TextAnnotationData>> AnnotationsLoaded;

        /// <summary>Gives the graph's text annotations that a file keeps (set where the graph is known).</summary>
        public Func<IEnumerable<TextAnnotationData>> AnnotationsSource { get; set; }

        /// <summary>The capture session whose buffers and settings are saved and loaded; by default the registered one.</summary>
        public CaptureSession Session
        {
            get
            {
                if (_session == null && VelbebexIoC.Default.IsRegistered<CaptureSession>())
                    _session = VelbebexIoC.Default.Resolve<CaptureSession>();
                return _session;
            }
            set => _session = value;
        }

        /// <summary>The free-text notes kept with the capture.</summary>
        public string Notes
        {
            get => _notes;
            set
            {
                value = value ?? string.Empty;
                if (_notes == value) return;
                _notes = value;
                NotesChanged?.Invoke();
            }
        }

        /// <summary>The buffers of the capture, oldest first.</summary>
        public IReadOnlyList<CaptureBuffer> Buffers => Session?.Buffers.ToList() ?? new List<CaptureBuffer>();

        /// <summary>The index of the buffer shown now, or -1.</summary>
        public int CurrentBufferIndex => Session?.Buffers.SelectedIndex ?? -1;

        /// <summary>The capture's settings, buffers, vehicle details and notes as a file's content.</summary>
        public WaveformFile CreateFile(IEnumerable<CaptureBuffer> buffers)
        {
            var file = new WaveformFile
            {
                VehicleDetails = VehicleDetailsModel.Instance.Current,
                Notes = Notes,
            };
            var timebase = Session?.Timebase;
            if (timebase != null)
            {
                file.Settings["TimePerDivision"] = timebase.TimePerDivision.ToString("R", CultureInfo.InvariantCulture);
                file.Settings["SampleMode"] = timebase.SampleMode.ToString();
                file.Settings["TargetSamples"] = timebase.TargetSamples.ToString(CultureInfo.InvariantCulture);
                file.Settings["ResolutionBits"] = timebase.ResolutionBits.ToString(CultureInfo.InvariantCulture);
                file.Settings["Instrument"] = timebase.Instrument.ToString();
            }

            if (buffers != null) file.Buffers.AddRange(buffers.Where(b => b != null));
            var annotations = AnnotationsSource?.Invoke();
            if (annotations != null) file.Annotations.AddRange(annotations);
            ContentCreated?.Invoke(file);
            return file;
        }

        /// <summary>
        /// The paths a save writes: one data or settings file, or one CSV or text file per buffer
        /// (numbered "_1", "_2", ... when there are several).
        /// </summary>
        public static IReadOnlyList<string> OutputPaths(string path, GarraRioFileType type, int bufferCount)
        {
            var full = type.WithExtension(path);
            if ((type != GarraRioFileType.Csv && type != GarraRioFileType.Text) || bufferCount <= 1)
                return new[] { full };
            var stem = full.Substring(0, full.Length - type.GetExtension().Length - 1);
            return Enumerable.Range(1, bufferCount).Select(n => $"{stem}_{n}.{type.GetExtension()}").ToList();
        }

        /// <summary>About how many bytes a save writes.</summary>
        public static long EstimateSize(GarraRioFileType type, IReadOnlyList<CaptureBuffer> buffers)
        {
            long samples = buffers.Sum(b => (long)b.SampleCount * (b.Samples?.Count(s => s != null) ?? 0));
            switch (type)
            {
                case GarraRioFileType.Settings: return 2048;
                case GarraRioFileType.Data: return 2048 + samples * 12;
                default: return samples * 12 + buffers.Sum(b => (long)b.SampleCount * 14);
            }
        }

        /// <summary>
        /// Saves the buffers as <paramref name="type"/> at <paramref name="path"/> (the extension is
        /// added when missing) and returns the files written. The data file goes into the recent files.
        /// </summary>
        public IReadOnlyList<string> Save(string path, GarraRioFileType type, IReadOnlyList<CaptureBuffer> buffers)
        {
            var paths = Write(path, type, buffers, CreateFile(type == GarraRioFileType.Data ? buffers : null));
            Remember(paths, type);
            return paths;
        }

        /// <summary>
        /// Writes what <see cref="Save"/> writes, from a file content taken before. It raises no
        /// event, so a long write may run off the main thread; <see cref="Remember"/> follows it.
        /// </summary>
        public static IReadOnlyList<string> Write(string path, GarraRioFileType type, IReadOnlyList<CaptureBuffer> buffers, WaveformFile content)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("No file name", nameof(path));
            buffers = buffers ?? new CaptureBuffer[0];
            var paths = OutputPaths(path, type, buffers.Count);
            switch (type)
            {
                case GarraRioFileType.Data:
                case GarraRioFileType.Settings:
                    WaveformFileFormat.Save(paths[0], content);
                    break;
                case GarraRioFileType.Csv:
                case GarraRioFileType.Text:
                    if (buffers.Count == 0) throw new InvalidDataException("No buffers to export");
                    for (int i = 0; i < buffers.Count; i++)
                    {
                        if (type == GarraRioFileType.Csv) SampleExport.WriteCsv(paths[i], buffers[i]);
                        else SampleExport.WriteText(paths[i], buffers[i]);
                    }
                    break;
                default:
                    throw new NotSupportedException("Cannot save as " + type.GetDescription());
            }

            ReactiveTracer.WriteLine(TraceLevel.Info, "Saved " + string.Join(", ", paths), "Files");
            return paths;
        }

        /// <summary>Keeps a saved data or settings file as the last file and at the head of the recent files.</summary>
        public void Remember(IReadOnlyList<string> paths, GarraRioFileType type)
        {
            if (paths == null || paths.Count == 0 || (type != GarraRioFileType.Data && type != GarraRioFileType.Settings)) return;
            KeepAsCurrent(paths[0]);
        }

        /// <summary>The file becomes the last file, heads the recent files and names the window.</summary>
        private void KeepAsCurrent(string path)
        {
            AddRecent(path);
            PreferencesModel.Instance.LastFile = Path.GetFullPath(path);
            ApplicationStateModel.Instance.FilePath = PreferencesModel.Instance.LastFile;
        }

        /// <summary>
        /// Opens a data or settings file: its settings go to the timebase, its buffers (data files)
        /// replace the capture's and the latest's channel settings go onto the channels, and its
        /// vehicle details and notes become the capture's. Returns
        /// false for a file that is missing or not of those kinds.
        /// </summary>
        public bool Open(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
            var type = GarraRioFileTypeExtensions.FromPath(path) ?? GarraRioFileType.Data;
            if (type != GarraRioFileType.Data && type != GarraRioFileType.Settings) return false;
            WaveformFile file;
            try
            {
                file = WaveformFileFormat.Load(path);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is FormatException || e is OverflowException)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, $"File {path} not opened: {e.Message}", "Files");
                return false;
            }

            Apply(file, type == GarraRioFileType.Data);
            KeepAsCurrent(path);
            FileOpened?.Invoke(path);
            return true;
        }

        /// <summary>Puts a file's content into the capture.</summary>
        public void Apply(WaveformFile file, bool withBuffers)
        {
            var session = Session;
            if (session != null)
            {
                var timebase = session.Timebase;
                if (session.Engine.IsRunning && withBuffers) session.Engine.Stop();
                if (TryDouble(file, "TimePerDivision", out var tpd)) timebase.TimePerDivision = tpd;
                if (file.Settings.TryGetValue("SampleMode", out var mode) && Enum.TryParse(mode, out CaptureSampleMode sampleMode))
                    timebase.SampleMode = sampleMode;
                if (TryDouble(file, "TargetSamples", out var target)) timebase.TargetSamples = (int)target;
                if (TryDouble(file, "ResolutionBits", out var bits)) timebase.ResolutionBits = (int)bits;
                if (file.Settings.TryGetValue("Instrument", out var instrument) && Enum.TryParse(instrument, out InstrumentKind kind))
                    timebase.Instrument = kind;
                if (withBuffers)
                {
                    session.Buffers.Clear();
                    foreach (var buffer in file.Buffers) session.Buffers.Add(buffer);
                    if (file.Buffers.Count > 0 && session.Engine.Channels is ChannelSettingsModel channels)
                        channels.SetChannelSettings(file.Buffers[file.Buffers.Count - 1].Channels);
                }
            }

            VehicleDetailsModel.Instance.Current = file.VehicleDetails;
            Notes = file.Notes;
            AnnotationsLoaded?.Invoke(file.Annotations);
            ContentApplied?.Invoke(file);
        }

        /// <summary>The recent files, the latest first; files that no longer exist are left out.</summary>
        public IReadOnlyList<string> RecentFiles
        {
            get
            {
                lock (_sync) return LoadedRecent().Where(File.Exists).ToList();
            }
        }

        public void AddRecent(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            var full = Path.GetFullPath(path);
            lock (_sync)
            {
                var list = LoadedRecent();
                list.RemoveAll(p => string.Equals(p, full, StringComparison.Ordinal));
                list.Insert(0, full);
                if (list.Count > MaxRecentFiles) list.RemoveRange(MaxRecentFiles, list.Count - MaxRecentFiles);
                try
                {
                    File.WriteAllLines(SettingsFolder.File("RecentFiles.txt"), list);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Warning, "Recent files not kept: " + e.Message, "Files");
                }
            }

            RecentFilesChanged?.Invoke();
        }

        private List<string> LoadedRecent()
        {
            if (_recent != null) return _recent;
            _recent = new List<string>();
            try
            {
                var file = SettingsFolder.File("RecentFiles.txt");
                if (File.Exists(file)) _recent.AddRange(File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).Distinct());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "Recent files not read: " + e.Message, "Files");
            }

            return _recent;
        }

        private static bool TryDouble(WaveformFile file, string name, out double value)
        {
            value = 0;
            return file.Settings.TryGetValue(name, out var text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
