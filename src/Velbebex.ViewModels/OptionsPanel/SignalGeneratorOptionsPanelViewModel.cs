/*
 * Holds the signal generator's three tab view models over the same SignalGeneratorSettings, with
 * the basic tab also given the AwgEditorModel, and records the tab the view selects. Dispose
 * disposes the three tabs, but the settings and editor model are not disposed here.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The signal generator panel with its Basic, Sweep and Triggers tabs.</summary>
    public class SignalGeneratorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>
        /// Starts null, unlike the other panels, so SelectedTab names no tab until TabSelected
        /// first runs.
        /// </summary>
        private string _selectedTab;

        public SignalGeneratorOptionsPanelViewModel(SignalGeneratorSettings settings, AwgEditorModel awg)
        {
            SignalGeneratorBasicTabViewModel = new SignalGeneratorBasicTabViewModel(settings, awg);
            SignalGeneratorSweepTabViewModel = new SignalGeneratorSweepTabViewModel(settings);
            SignalGeneratorTriggersTabViewModel = new SignalGeneratorTriggersTabViewModel(settings);
            // The resource id is stored as given, with no check against the three tabs.
            TabSelected = new RelayCommand<string>(tab => SelectedTab = tab);
        }

        public SignalGeneratorBasicTabViewModel SignalGeneratorBasicTabViewModel { get; }

        public SignalGeneratorSweepTabViewModel SignalGeneratorSweepTabViewModel { get; }

        public SignalGeneratorTriggersTabViewModel SignalGeneratorTriggersTabViewModel { get; }

        /// <summary>
        /// Always true, since this class never hides the triggers panel.
        /// </summary>
        public bool ShowTriggersPanel => true;

        /// <summary>Takes the heading resource id of the tab the user selected.</summary>
        public ICommand TabSelected { get; }

        public string SelectedTab
        {
            get => _selectedTab;
            private set => SetProperty(ref _selectedTab, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SignalGeneratorBasicTabViewModel.Dispose();
                SignalGeneratorSweepTabViewModel.Dispose();
                SignalGeneratorTriggersTabViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
