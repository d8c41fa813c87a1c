/*
 * Presents a DigitalGroup's options as a Channels tab, which also gets the ChannelSettingsModel,
 * and a Display tab. TabSelected stores whatever tab name the view sends in SelectedTab. The
 * group's Name changes are forwarded as ChannelName so the title follows renames. Dispose detaches
 * from the group before disposing both tabs.
 */
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.DigitalChannels.Tabs;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// Options panel of a digital group, with the tabs Channels and Display.
    /// </summary>
    public class DigitalGroupOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>
        /// The Channels tab is shown until the view picks another.
        /// </summary>
        private string _selectedTab = "DigitalGroupOptionsPanelChannelTab";

        public DigitalGroupOptionsPanelViewModel(ChannelSettingsModel model, DigitalGroup group)
        {
            Group = group;
            ChannelTabViewModel = new DigitalGroupChannelTabViewModel(model, group);
            DisplayTabViewModel = new DigitalGroupDisplayTabViewModel(group);
            // The name is stored as given, with no check against the two tab names.
            TabSelected = new RelayCommand<string>(tab => SelectedTab = tab);
            Group.PropertyChanged += OnGroupChanged;
        }

        public DigitalGroup Group { get; }

        public string ChannelName => Group.Name;

        public DigitalGroupChannelTabViewModel ChannelTabViewModel { get; }

        public DigitalGroupDisplayTabViewModel DisplayTabViewModel { get; }

        public string SelectedTab
        {
            get => _selectedTab;
            private set => SetProperty(ref _selectedTab, value);
        }

        public ICommand TabSelected { get; }

        private void OnGroupChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other group properties do not affect the title and raise nothing.
            if (e.PropertyName == nameof(DigitalGroup.Name)) RaisePropertyChanged(nameof(ChannelName));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached first so that no rename reaches the panel while its tabs are torn down.
                Group.PropertyChanged -= OnGroupChanged;
                ChannelTabViewModel.Dispose();
                DisplayTabViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
