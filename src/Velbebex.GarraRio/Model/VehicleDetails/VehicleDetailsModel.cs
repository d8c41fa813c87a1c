using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.Settings;

namespace Velbebex.GarraRio.Model.VehicleDetails
{
    /// <summary>
    /// The vehicle details of the current capture, which are saved with it; the makes and models
    /// to choose from (read from resources/vehicles/makes.txt, plus the custom entries the user
    /// adds, kept in CustomVehicles.txt in the settings folder); and the recent vehicles (kept in
    /// RecentVehicles.txt in the settings folder).
    /// </summary>
    public sealed class VehicleDetailsModel
    {
        public const int MaxRecentVehicles = 10;

        private static readonly Lazy<VehicleDetailsModel> _instance = new Lazy<VehicleDetailsModel>(() => new VehicleDetailsModel());
        private readonly object _sync = new object();
        private VehicleDetailsData _current = new VehicleDetailsData();
        private Dictionary<string, List<string>> _makes;
        private List<VehicleDetailsData> _recent;

        public static VehicleDetailsModel Instance => _instance.Value;

        /// <summary>Raised after <see cref="Current"/> changed.</summary>
        public event Action CurrentChanged;

        /// <summary>Raised after the recent vehicles changed.</summary>
        public event Action RecentVehiclesChanged;

        /// <summary>The makes file; by default resources/vehicles/makes.txt beside the program.</summary>
        public string MakesFile { get; set; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "vehicles", "makes.txt");

        /// <summary>The details of the current capture (a copy; set a new one to change them).</summary>
        public VehicleDetailsData Current
        {
            get
            {
                lock (_sync) return _current.Clone();
            }
            set
            {
                lock (_sync) _current = value?.Clone() ?? new VehicleDetailsData();
                CurrentChanged?.Invoke();
            }
        }

        /// <summary>The required fields that the details leave empty (or that do not hold a number where one is needed).</summary>
        public static IReadOnlyList<string> MissingRequiredFields(VehicleDetailsData details)
        {
            var missing = new List<string>();
            foreach (var field in VehicleDetailsFields.Required)
            {
                var value = details?[field] ?? string.Empty;
                var numeric = field == VehicleDetailsFields.Year || field == VehicleDetailsFields.EngineCapacity;
                if (value.Length == 0
                    || (numeric && (!double.TryParse(value, System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out var number) || number <= 0)))
                {
                    missing.Add(field);
                }
            }

            return missing;
        }

        /// <summary>The makes, sorted.</summary>
        public IReadOnlyList<string> Makes
        {
            get
            {
                lock (_sync) return LoadedMakes().Keys.OrderBy(m => m, StringComparer.CurrentCultureIgnoreCase).ToList();
            }
        }

        /// <summary>The models of a make, sorted; empty for an unknown make.</summary>
        public IReadOnlyList<string> ModelsOf(string make)
        {
            lock (_sync)
            {
                return make != null && LoadedMakes().TryGetValue(make, out var models)
                    ? models.OrderBy(m => m, StringComparer.CurrentCultureIgnoreCase).ToList()
                    : new List<string>();
            }
        }

        /// <summary>Adds a custom make, or a custom model of a make, and keeps it for later runs.</summary>
        public void AddCustom(string make, string model = null)
        {
            if (string.IsNullOrWhiteSpace(make)) return;
            make = make.Trim();
            lock (_sync)
            {
                var makes = LoadedMakes();
                if (!makes.TryGetValue(make, out var models)) makes[make] = models = new List<string>();
                if (!string.IsNullOrWhiteSpace(model) && !models.Contains(model.Trim())) models.Add(model.Trim());
                try
                {
                    File.AppendAllLines(SettingsFolder.File("CustomVehicles.txt"),
                        new[] { make + ":" + (string.IsNullOrWhiteSpace(model) ? string.Empty : " " + model.Trim()) });
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    System.Diagnostics.Trace.WriteLine("Custom vehicle not kept: " + e.Message);
                }
            }
        }

        /// <summary>The recent vehicles, the latest first.</summary>
        public IReadOnlyList<VehicleDetailsData> RecentVehicles
        {
            get
            {
                lock (_sync) return LoadedRecent().Select(v => v.Clone()).ToList();
            }
        }

        /// <summary>Puts the details first in the recent vehicles (once) and keeps the list.</summary>
        public void AddRecent(VehicleDetailsData details)
        {
            if (details == null || details.IsEmpty) return;
            lock (_sync)
            {
                var list = LoadedRecent();
                list.RemoveAll(v => v.SameAs(details) || (v.DisplayName.Length > 0 && v.DisplayName == details.DisplayName));
                list.Insert(0, details.Clone());
                if (list.Count > MaxRecentVehicles) list.RemoveRange(MaxRecentVehicles, list.Count - MaxRecentVehicles);
                SaveRecent(list);
            }

            RecentVehiclesChanged?.Invoke();
        }

        /// <summary>Forgets what was read, so the next use reads the files again.</summary>
        public void Reload()
        {
            lock (_sync)
            {
                _makes = null;
                _recent = null;
            }
        }

        private Dictionary<string, List<string>> LoadedMakes()
        {
            if (_makes != null) return _makes;
            _makes = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            ReadMakes(MakesFile);
            ReadMakes(SettingsFolder.File("CustomVehicles.txt"));
            return _makes;
        }

        private void ReadMakes(string file)
        {
            try
            {
                if (!File.Exists(file)) return;
                foreach (var raw in File.ReadAllLines(file))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                    var colon = line.IndexOf(':');
                    var make = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                    if (make.Length == 0) continue;
                    if (!_makes.TryGetValue(make, out var models)) _makes[make] = models = new List<string>();
                    if (colon < 0) continue;
                    foreach (var model in line.Substring(colon + 1).Split(',').Select(m => m.Trim()).Where(m => m.Length > 0))
                    {
                        if (!models.Contains(model)) models.Add(model);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Vehicle makes not read from " + file + ": " + e.Message);
            }
        }

        private List<VehicleDetailsData> LoadedRecent()
        {
            if (_recent != null) return _recent;
            _recent = new List<VehicleDetailsData>();
            try
            {
                var file = SettingsFolder.File("RecentVehicles.txt");
                if (File.Exists(file))
                {
                    _recent.AddRange(File.ReadAllLines(file).Where(l => l.Trim().Length > 0)
                        .Select(VehicleDetailsData.Deserialize).Where(v => !v.IsEmpty).Take(MaxRecentVehicles));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Recent vehicles not read: " + e.Message);
            }

            return _recent;
        }

        private static void SaveRecent(List<VehicleDetailsData> list)
        {
            try
            {
                File.WriteAllLines(SettingsFolder.File("RecentVehicles.txt"), list.Select(v => v.Serialize()));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Recent vehicles not kept: " + e.Message);
            }
        }
    }
}
