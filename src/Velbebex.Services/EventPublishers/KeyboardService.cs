using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Keeps the registered shortcuts. Sequences are matched without regard to case or the order
    /// of the modifiers ("shift+ctrl+s" matches "Ctrl+Shift+S").
    /// </summary>
    public sealed class KeyboardService : IKeyboardService
    {
        private readonly object _gate = new object();
        private readonly Dictionary<string, List<Action>> _shortcuts = new Dictionary<string, List<Action>>();
        private readonly Subject<string> _sequences = new Subject<string>();

        public IObservable<string> KeySequences => _sequences;

        public bool HandleKeySequence(string keySequence)
        {
            if (string.IsNullOrWhiteSpace(keySequence))
            {
                return false;
            }

            _sequences.OnNext(keySequence);
            Action action;
            lock (_gate)
            {
                if (!_shortcuts.TryGetValue(Normalize(keySequence), out var actions) || actions.Count == 0)
                {
                    return false;
                }

                action = actions[actions.Count - 1];
            }

            action();
            return true;
        }

        public IDisposable RegisterShortcut(string keySequence, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var key = Normalize(keySequence);
            lock (_gate)
            {
                if (!_shortcuts.TryGetValue(key, out var actions))
                {
                    actions = new List<Action>();
                    _shortcuts[key] = actions;
                }

                actions.Add(action);
            }

            return Disposable.Create(() =>
            {
                lock (_gate)
                {
                    if (_shortcuts.TryGetValue(key, out var actions))
                    {
                        actions.Remove(action);
                    }
                }
            });
        }

        /// <summary>Modifiers sorted, the key last, all lower case: "ctrl+shift+s".</summary>
        public static string Normalize(string keySequence)
        {
            var parts = (keySequence ?? string.Empty).Split('+').Select(p => p.Trim().ToLowerInvariant()).Where(p => p.Length > 0).ToList();
            if (parts.Count == 0)
            {
                return string.Empty;
            }

            var key = parts[parts.Count - 1];
            var modifiers = parts.Take(parts.Count - 1).Select(m => m == "control" ? "ctrl" : m).Distinct().OrderBy(m => m, StringComparer.Ordinal);
            return string.Join("+", modifiers.Concat(new[] { key }));
        }
    }
}
