/*
 * Meets the settings-save and disposal contracts without acting: load, save, alarm firing and
 * disposal do nothing, and alarm lookup yields null.
 */
namespace Velbebex {
    using Velbebex.Interfaces.Settings;
    using Velbebex.GarraRio.Alarms;
    using System;
    internal class SettingsStore2 : ItemStoreBase, ISettingsItemSave, IDisposable {
        public event Action FinishedActions;

        /// <summary>
        /// Has no setter or initializer, so it always reads false.
        /// </summary>
        public bool AnyEnabled {
            get;
        }

        public bool RunningActions {
            get;
        }

        public void Load(SettingsItem item, bool checkSecurity) {
        }

        public AlarmSource GetAlarm(AlarmSourceType type) {
            return null;
        }

        public void FireAlarm(AlarmSource source, uint id) {
        }
        public void Save(SettingsItem item) {
        }
        public void Dispose() {
        }
    }
}
