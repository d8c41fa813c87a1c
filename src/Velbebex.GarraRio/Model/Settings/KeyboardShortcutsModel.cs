using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Services.EventPublishers;

namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>
    /// The keyboard shortcut configurations: each lists every command with its key binding. The
    /// chosen one (kept in <see cref="PreferencesModel.ShortcutConfiguration"/>) is registered with
    /// the keyboard service, so the main window's <see cref="IKeyboardService.HandleKeySequence"/>
    /// runs the command. A command runs the action registered for its name with
    /// <see cref="RegisterCommand"/>, else the more-tools open action of the same key.
    /// </summary>
    public sealed class KeyboardShortcutsModel : IDisposable
    {
        private static readonly Lazy<KeyboardShortcutsModel> _instance =
            new Lazy<KeyboardShortcutsModel>(() => new KeyboardShortcutsModel(PreferencesModel.Instance));

        private readonly PreferencesModel _preferences;
        private readonly Dictionary<string, Action> _commands = new Dictionary<string, Action>(StringComparer.Ordinal);
        private readonly List<IDisposable> _registrations = new List<IDisposable>();
        private IKeyboardService _keyboard;

        public KeyboardShortcutsModel(PreferencesModel preferences)
        {
            _preferences = preferences;
            Configurations = new Dictionary<string, IReadOnlyList<ShortcutDefinition>>(StringComparer.Ordinal)
            {
                { "Default", Build("space", "Ctrl+S", "Ctrl+O", "Ctrl+P", "Ctrl+Shift+C", "Ctrl+Shift+T", "F1", "Ctrl+N", "Ctrl+Shift+V") },
                { "Alternative", Build("Return", "F2", "F3", "F4", "F6", "F7", "F1", "F8", "F9") },
            };
            _preferences.Changed += OnPreferenceChanged;
        }

        public static KeyboardShortcutsModel Instance => _instance.Value;

        /// <summary>Raised after the chosen configuration changed.</summary>
        public event Action ConfigurationChanged;

        /// <summary>Every configuration by name.</summary>
        public IReadOnlyDictionary<string, IReadOnlyList<ShortcutDefinition>> Configurations { get; }

        /// <summary>The names of the configurations.</summary>
        public IEnumerable<string> ConfigurationNames => Configurations.Keys;

        /// <summary>The chosen configuration's name.</summary>
        public string Current
        {
            get => Configurations.ContainsKey(_preferences.ShortcutConfiguration) ? _preferences.ShortcutConfiguration : "Default";
            set
            {
                if (value != null && Configurations.ContainsKey(value)) _preferences.ShortcutConfiguration = value;
            }
        }

        /// <summary>The shortcuts of the chosen configuration.</summary>
        public IReadOnlyList<ShortcutDefinition> CurrentShortcuts => Configurations[Current];

        /// <summary>Sets what the command of that name does; null removes it.</summary>
        public void RegisterCommand(string name, Action action)
        {
            lock (_commands)
            {
                if (action == null) _commands.Remove(name);
                else _commands[name] = action;
            }
        }

        /// <summary>Runs the command of that name; false when it has nothing to run.</summary>
        public bool Run(string name)
        {
            Action action;
            lock (_commands)
            {
                _commands.TryGetValue(name, out action);
            }

            if (action != null)
            {
                action();
                return true;
            }

            return MoreToolsModel.Instance.TryOpen(name);
        }

        /// <summary>
        /// Registers the chosen configuration's bindings with the keyboard service, and again
        /// whenever the configuration changes.
        /// </summary>
        public void Attach(IKeyboardService keyboard)
        {
            _keyboard = keyboard;
            Reregister();
        }

        public void Dispose()
        {
            _preferences.Changed -= OnPreferenceChanged;
            Unregister();
        }

        private static IReadOnlyList<ShortcutDefinition> Build(string startStop, string save, string open, string print,
            string copyImage, string copyText, string help, string notes, string vehicle)
        {
            return new[]
            {
                new ShortcutDefinition("Capture", "StartStopCapture", startStop),
                new ShortcutDefinition("File", "SaveFile", save),
                new ShortcutDefinition("File", "OpenFile", open),
                new ShortcutDefinition("File", "Print", print),
                new ShortcutDefinition("Edit", "CopyAsImage", copyImage),
                new ShortcutDefinition("Edit", "CopyAsText", copyText),
                new ShortcutDefinition("Tools", "Help", help),
                new ShortcutDefinition("Tools", "Notes", notes),
                new ShortcutDefinition("Tools", "VehicleDetails", vehicle),
            };
        }

        private void OnPreferenceChanged(string name)
        {
            if (name != nameof(PreferencesModel.ShortcutConfiguration)) return;
            Reregister();
            ConfigurationChanged?.Invoke();
        }

        private void Reregister()
        {
            Unregister();
            if (_keyboard == null) return;
            lock (_registrations)
            {
                foreach (var shortcut in CurrentShortcuts.Where(s => !string.IsNullOrEmpty(s.Binding)))
                {
                    var name = shortcut.Name;
                    _registrations.Add(_keyboard.RegisterShortcut(shortcut.Binding, () => Run(name)));
                }
            }
        }

        private void Unregister()
        {
            lock (_registrations)
            {
                foreach (var registration in _registrations) registration.Dispose();
                _registrations.Clear();
            }
        }
    }
}
