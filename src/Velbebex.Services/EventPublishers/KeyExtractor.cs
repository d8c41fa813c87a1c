using System.Collections.Generic;
using Gdk;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Turns a GDK key press into the key sequence the <see cref="IKeyboardService"/> takes:
    /// modifiers then the key name, joined by '+', e.g. "Ctrl+Shift+s", "F1", "space".
    /// </summary>
    public static class KeyExtractor
    {
        /// <summary>The sequence of the press; empty for a press of a modifier key alone.</summary>
        public static string GetKeyCombination(EventKey evnt) => evnt == null ? string.Empty : GetKeyCombination(evnt.KeyValue, evnt.State);

        /// <summary>The sequence of <paramref name="keyValue"/> pressed with <paramref name="state"/>.</summary>
        public static string GetKeyCombination(uint keyValue, ModifierType state)
        {
            var name = Keyval.Name(Keyval.ToLower(keyValue));
            if (string.IsNullOrEmpty(name) || IsModifierKey(name))
            {
                return string.Empty;
            }

            var parts = new List<string>();
            if ((state & ModifierType.ControlMask) != 0)
            {
                parts.Add("Ctrl");
            }

            if ((state & ModifierType.ShiftMask) != 0)
            {
                parts.Add("Shift");
            }

            if ((state & ModifierType.Mod1Mask) != 0)
            {
                parts.Add("Alt");
            }

            parts.Add(name);
            return string.Join("+", parts);
        }

        private static bool IsModifierKey(string name) =>
            name.StartsWith("Shift_") || name.StartsWith("Control_") || name.StartsWith("Alt_") ||
            name.StartsWith("Meta_") || name.StartsWith("Super_") || name.StartsWith("Hyper_") ||
            name == "Caps_Lock" || name == "ISO_Level3_Shift";
    }
}
