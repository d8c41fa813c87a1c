/*
 * Builds the Preferences tab from one child view model per setting. The children share the same
 * preferences, layout, shortcuts and measurements models, so a change made through one child
 * reaches the others through the models' events. The full constructor takes the models directly.
 * The parameterless one uses the shared instances and resolves MeasurementsModel from the
 * container only when it is registered. This view model creates every child and disposes every
 * one, which removes their subscriptions to the shared models.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.Settings.Shortcuts;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The Preferences tab of the settings panel: one view model per preference.</summary>
    public class SettingsPreferencesViewModel : ViewModelBase
    {
        public SettingsPreferencesViewModel(PreferencesModel preferences, LayoutPreferences layout,
            KeyboardShortcutsModel shortcuts, MeasurementsModel measurements)
        {
            // These four children take the same PreferencesModel. If it is null, each child falls
            // back to PreferencesModel.Instance in its own constructor.
            SettingsStartupSettingsViewModel = new SettingsStartUpSettingsViewModel(preferences);
            SettingsUsageStatisticsViewModel = new SettingsUsageStatisticsViewModel(preferences);
            SettingsThemeViewModel = new SettingsThemeViewModel(preferences);
            SettingsLineThicknessViewModel = new SettingsLineThicknessViewModel(preferences);
            // Both panel children subscribe to events on the same layout object.
            PanelBehaviourViewModel = new PanelBehaviourViewModel(layout);
            PanelLayoutViewModel = new PanelLayoutViewModel(layout);
            // With no measurements model the property stays null, and anything bound to it must
            // allow for that.
            if (measurements != null) SettingsMeasurementSystemViewModel = new SettingsMeasurementSystemViewModel(measurements, preferences);
            // The shortcuts model is only held by the command and is used when the lightbox opens.
            SettingsKeyboardShortcutsViewModel = new SettingsKeyboardShortcutsViewModel(shortcuts);
        }

        /// <summary>Takes the models from the container, or their shared instances.</summary>
        public SettingsPreferencesViewModel()
            : this(PreferencesModel.Instance, LayoutPreferences.Instance, KeyboardShortcutsModel.Instance,
                VelbebexIoC.Default.IsRegistered<MeasurementsModel>() ? VelbebexIoC.Default.Resolve<MeasurementsModel>() : null)
        {
        }

        public SettingsStartUpSettingsViewModel SettingsStartupSettingsViewModel { get; }

        public SettingsUsageStatisticsViewModel SettingsUsageStatisticsViewModel { get; }

        public SettingsThemeViewModel SettingsThemeViewModel { get; }

        public SettingsLineThicknessViewModel SettingsLineThicknessViewModel { get; }

        public PanelBehaviourViewModel PanelBehaviourViewModel { get; }

        public PanelLayoutViewModel PanelLayoutViewModel { get; }

        /// <summary>The measurement system, or null when there is no measurements model.</summary>
        public SettingsMeasurementSystemViewModel SettingsMeasurementSystemViewModel { get; }

        public SettingsKeyboardShortcutsViewModel SettingsKeyboardShortcutsViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child detaches its own handlers when disposed. The measurement child uses a
                // null check because it may never have been created.
                SettingsStartupSettingsViewModel.Dispose();
                SettingsUsageStatisticsViewModel.Dispose();
                SettingsThemeViewModel.Dispose();
                SettingsLineThicknessViewModel.Dispose();
                PanelBehaviourViewModel.Dispose();
                PanelLayoutViewModel.Dispose();
                SettingsMeasurementSystemViewModel?.Dispose();
                SettingsKeyboardShortcutsViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
