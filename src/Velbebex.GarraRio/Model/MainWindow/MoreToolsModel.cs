using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velbebex.GarraRio.Model.MainWindow
{
    /// <summary>
    /// Shared state of the "more tools": which tools are favourites, in the order they were
    /// chosen and kept in a file between runs, and what opens each tool. A tool is named by its
    /// key (for example "Measurements"), which its toolbar, options-panel and tools-panel tiles
    /// share.
    /// </summary>
    public sealed class MoreToolsModel
    {
        private static readonly Lazy<MoreToolsModel> _instance = new Lazy<MoreToolsModel>(() => new MoreToolsModel());

        /// <summary>The favourites a first run starts with.</summary>
        public static readonly IReadOnlyList<string> DefaultFavourites = new[] { "OpenFile", "SaveFile", "Measurements", "Rulers" };

        private readonly object _sync = new object();
        private readonly Dictionary<string, Action> _openActions = new Dictionary<string, Action>(StringComparer.Ordinal);
        private List<string> _favourites;
        private string _favouritesFile;

        public MoreToolsModel()
        {
            _favouritesFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio", "FavouriteTools.txt");
        }

        public static MoreToolsModel Instance => _instance.Value;

        /// <summary>Raised after a tool becomes, or stops being, a favourite.</summary>
        public event Action FavouritesChanged;

        /// <summary>Raised after an open action is registered or removed.</summary>
        public event Action OpenActionsChanged;

        /// <summary>
        /// The file the favourites are kept in, one tool key a line. Setting it reloads them.
        /// </summary>
        public string FavouritesFile
        {
            get => _favouritesFile;
            set
            {
                lock (_sync)
                {
                    _favouritesFile = value;
                    _favourites = null;
                }
                FavouritesChanged?.Invoke();
            }
        }

        /// <summary>The favourite tool keys, in the order they were chosen.</summary>
        public IReadOnlyList<string> Favourites
        {
            get
            {
                lock (_sync)
                {
                    return LoadedFavourites().ToArray();
                }
            }
        }

        public bool IsFavourite(string toolKey)
        {
            lock (_sync)
            {
                return LoadedFavourites().Contains(toolKey);
            }
        }

        /// <summary>Makes the tool a favourite (appended at the end) or removes it, and saves.</summary>
        public void SetFavourite(string toolKey, bool favourite)
        {
            lock (_sync)
            {
                var list = LoadedFavourites();
                if (favourite == list.Contains(toolKey))
                {
                    return;
                }

                if (favourite)
                {
                    list.Add(toolKey);
                }
                else
                {
                    list.Remove(toolKey);
                }

                Save(list);
            }

            FavouritesChanged?.Invoke();
        }

        /// <summary>
        /// Sets what opens a tool (its options panel or dialog). The area that owns the tool
        /// registers it; a later registration replaces an earlier one, and null removes it.
        /// </summary>
        public void RegisterOpenAction(string toolKey, Action open)
        {
            lock (_sync)
            {
                if (open == null)
                {
                    _openActions.Remove(toolKey);
                }
                else
                {
                    _openActions[toolKey] = open;
                }
            }

            OpenActionsChanged?.Invoke();
        }

        public bool CanOpen(string toolKey)
        {
            lock (_sync)
            {
                return _openActions.ContainsKey(toolKey);
            }
        }

        /// <summary>Runs the tool's open action. Returns false when the tool has none.</summary>
        public bool TryOpen(string toolKey)
        {
            Action open;
            lock (_sync)
            {
                if (!_openActions.TryGetValue(toolKey, out open))
                {
                    return false;
                }
            }

            open();
            return true;
        }

        private List<string> LoadedFavourites()
        {
            if (_favourites != null)
            {
                return _favourites;
            }

            try
            {
                _favourites = File.Exists(_favouritesFile)
                    ? File.ReadAllLines(_favouritesFile).Select(l => l.Trim()).Where(l => l.Length > 0).Distinct().ToList()
                    : DefaultFavourites.ToList();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _favourites = DefaultFavourites.ToList();
            }

            return _favourites;
        }

        private void Save(List<string> list)
        {
            try
            {
                var directory = Path.GetDirectoryName(_favouritesFile);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllLines(_favouritesFile, list);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Favourite tools could not be saved: " + e.Message);
            }
        }
    }
}
