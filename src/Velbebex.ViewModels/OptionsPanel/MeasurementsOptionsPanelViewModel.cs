/*
 * Hosts the three tabs of the measurements options panel, each a child view model over the same
 * MeasurementsModel, and records which tab the view has chosen. Dispose disposes the three
 * children.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The measurements options panel: the add, logging and settings tabs.</summary>
    public class MeasurementsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>
        /// The Add tab is shown first; TabSelected then stores any name the view sends, without
        /// checking it.
        /// </summary>
        private string _selectedTab = "Add";

        public MeasurementsOptionsPanelViewModel(MeasurementsModel model)
        {
            SelectionViewModel = new MeasurementsSelectionViewModel(model);
            ExportConfigurationViewModel = new MeasurementsExportConfigurationViewModel(model);
            SettingsViewModel = new MeasurementsGlobalSettingsViewModel(model);
            TabSelected = new RelayCommand<string>(name => SelectedTab = name);
        }

        public MeasurementsSelectionViewModel SelectionViewModel { get; }
        public MeasurementsExportConfigurationViewModel ExportConfigurationViewModel { get; }
        public MeasurementsGlobalSettingsViewModel SettingsViewModel { get; }

        /// <summary>
        /// Always true, since nothing in this class turns the settings tab off.
        /// </summary>
        public bool SettingsTabEnabled => true;

        /// <summary>The name of the tab shown.</summary>
        public string SelectedTab
        {
            get => _selectedTab;
            private set => SetProperty(ref _selectedTab, value);
        }

        public ICommand TabSelected { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The model itself is left alone; only the children built here are disposed.
                SelectionViewModel.Dispose();
                ExportConfigurationViewModel.Dispose();
                SettingsViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
