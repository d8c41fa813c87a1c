/*
 * Serves as the tile for one digital group. It exposes the group's name, an icon and a channel
 * index offset from FirstGroupChannelIndex. It also holds at most one options panel for the group,
 * made the first time it is needed and made again after that panel is disposed. Each click toggles
 * the panel through the options panel service.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.VirtualChannels;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The tile of a digital group: its name, and a click that opens the group's options panel.
    /// </summary>
    public class DigitalGroupViewModel : DigitalViewModelBase, IVirtualChannelGroupViewModelBase
    {
        /// <summary>Channel indices of the digital groups start here.</summary>
        public const int FirstGroupChannelIndex = 200;

        private readonly ChannelSettingsModel _model;
        private readonly DigitalGroup _group;
        /// <summary>
        /// Reused across clicks so that Toggle sees the same instance and can close it. It is
        /// disposed together with this tile.
        /// </summary>
        private DigitalGroupOptionsPanelViewModel _panel;

        public DigitalGroupViewModel(ChannelSettingsModel model, DigitalGroup group)
            : base(group)
        {
            _model = model;
            _group = group;
            OpenOptionsPanelCommand = new RelayCommand(OpenPanel);
        }

        public DigitalGroup Group => _group;

        /// <summary>
        /// Group index 3 gives channel index 203.
        /// </summary>
        public int ChannelIndex => FirstGroupChannelIndex + _group.Index;

        public string VirtualChannelName => _group.Name;

        public string IconResourceId => "IconsImages.MSOGroup_Channels_152x72";

        public ICommand OpenOptionsPanelCommand { get; }

        /// <summary>Opens (or closes) the group's options panel.</summary>
        public void OpenPanel()
        {
            // Without a registered service the click does nothing.
            if (!VelbebexIoC.Default.IsRegistered<IOptionsPanelService>()) return;
            // A disposed panel cannot be shown again, so a new one replaces it.
            if (_panel == null || _panel.IsDisposed) _panel = new DigitalGroupOptionsPanelViewModel(_model, _group);
            // Toggle receives the same instance each time, so a second click can close the panel
            // it opened.
            VelbebexIoC.Default.Resolve<IOptionsPanelService>().Toggle(_panel);
        }

        protected override void Dispose(bool disposing)
        {
            // The tile owns the panel it created, so it disposes it.
            if (disposing) _panel?.Dispose();
            base.Dispose(disposing);
        }
    }
}
