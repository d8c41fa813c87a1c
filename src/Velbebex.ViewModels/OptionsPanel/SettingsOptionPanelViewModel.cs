using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Analytics;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The settings options panel: the Preferences and Languages tabs, and the Calibration tab
    /// while a device with user calibration (channels) is there.
    /// </summary>
    public class SettingsOptionPanelViewModel : OptionsPanelViewModelBase
    {
        public SettingsOptionPanelViewModel(SettingsPreferencesViewModel preferences, SettingsLanguageViewModel language,
            ChannelSettingsModel channels)
        {
            SettingsPreferencesViewModel = preferences;
            SettingsLanguageViewModel = language;
            SettingsCalibrationTabViewModel = new SettingsCalibrationTabViewModel(new ShadowCalibrationViewModel(channels));
            CalibrationIsVisible = channels != null;
            TabSelected = new RelayCommand<string>(tab => AnalyticsReporter.PostScreenView(tab));
        }

        /// <summary>Takes the models from the container, or their shared instances.</summary>
        public SettingsOptionPanelViewModel()
            : this(new SettingsPreferencesViewModel(),
                new SettingsLanguageViewModel(GarraRio.Model.Settings.PreferencesModel.Instance, SettingsLanguageViewModel.DefaultLocalizer),
                VelbebexIoC.Default.IsRegistered<ChannelSettingsModel>() ? VelbebexIoC.Default.Resolve<ChannelSettingsModel>() : null)
        {
        }

        public SettingsPreferencesViewModel SettingsPreferencesViewModel { get; }

        public SettingsLanguageViewModel SettingsLanguageViewModel { get; }

        public SettingsCalibrationTabViewModel SettingsCalibrationTabViewModel { get; }

        public bool CalibrationIsVisible { get; }

        /// <summary>Reports the tab chosen ("SettingsPreferences" or "SettingsLanguage") to usage statistics.</summary>
        public ICommand TabSelected { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SettingsPreferencesViewModel.Dispose();
                SettingsLanguageViewModel.Dispose();
                SettingsCalibrationTabViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
