/*
 * Presents one analog channel's options as four tabs built over the same ChannelSettings; the
 * Probes tab is also given the whole ChannelSettingsModel. The view sends a tab name through
 * TabSelected, which stores it in SelectedTab. The channel's Name and Colour changes are forwarded
 * as ChannelName and ChannelColor so the title follows the channel. Dispose unsubscribes from the
 * channel before disposing the four tabs.
 */
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Tabs;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of one analog channel, with the tabs Vertical, Probes, DSP and Display.
    /// </summary>
    public class ChannelOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>
        /// The Vertical tab is shown until the view selects another.
        /// </summary>
        private string _selectedTab = "ChannelOptionsPanelVerticalTab";

        public ChannelOptionsPanelViewModel(ChannelSettingsModel model, ChannelSettings channel)
        {
            Channel = channel;
            VerticalTabViewModel = new ChannelOptionsPanelVerticalTabViewModel(channel);
            ProbesTabViewModel = new ChannelOptionsPanelProbesTabViewModel(model, channel);
            DspTabViewModel = new ChannelOptionsPanelDspTabViewModel(channel);
            DisplayTabViewModel = new ChannelOptionsPanelDisplayTabViewModel(channel);
            // Any string is stored as given, with no check against the known tab names.
            TabSelected = new RelayCommand<string>(tab => SelectedTab = tab);
            Channel.PropertyChanged += OnChannelChanged;
        }

        public ChannelSettings Channel { get; }

        public ChannelOptionsPanelVerticalTabViewModel VerticalTabViewModel { get; }

        public ChannelOptionsPanelProbesTabViewModel ProbesTabViewModel { get; }

        public ChannelOptionsPanelDspTabViewModel DspTabViewModel { get; }

        public ChannelOptionsPanelDisplayTabViewModel DisplayTabViewModel { get; }

        public string ChannelName => Channel.Name;

        /// <summary>
        /// Recomputed from Channel.Colour on each read; the view is only told to re-read it when a
        /// Colour change is forwarded.
        /// </summary>
        public Color ChannelColor => ChannelValues.ToColor(Channel.Colour);

        /// <summary>The name of the tab last chosen (e.g. "ChannelOptionsPanelProbesTab").</summary>
        public string SelectedTab
        {
            get => _selectedTab;
            private set => SetProperty(ref _selectedTab, value);
        }

        public ICommand TabSelected { get; }

        private void OnChannelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties are forwarded; other channel changes raise nothing here.
            if (e.PropertyName == nameof(ChannelSettings.Name)) RaisePropertyChanged(nameof(ChannelName));
            else if (e.PropertyName == nameof(ChannelSettings.Colour)) RaisePropertyChanged(nameof(ChannelColor));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached before the tabs are disposed so that no channel change reaches a
                // half-disposed panel.
                Channel.PropertyChanged -= OnChannelChanged;
                VerticalTabViewModel.Dispose();
                ProbesTabViewModel.Dispose();
                DspTabViewModel.Dispose();
                DisplayTabViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
