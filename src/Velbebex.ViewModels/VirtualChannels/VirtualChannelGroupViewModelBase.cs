using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.VirtualChannels
{
    /// <summary>
    /// Base of the properties-sheet group of a virtual channel: its index, its name, and the
    /// command that opens (or closes) its options panel.
    /// </summary>
    public abstract class VirtualChannelGroupViewModelBase : ViewModelBase, IVirtualChannelGroupViewModelBase
    {
        private string _virtualChannelName;
        private bool _isEnabled = true;

        protected VirtualChannelGroupViewModelBase(int channelIndex, string virtualChannelName = null)
        {
            ChannelIndex = channelIndex;
            _virtualChannelName = virtualChannelName;
            ShowPanel = new RelayCommand(OnShowPanel);
        }

        public int ChannelIndex { get; }

        public string VirtualChannelName
        {
            get => _virtualChannelName;
            set => SetProperty(ref _virtualChannelName, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>Opens the group's options panel, or closes it when it is already open.</summary>
        public ICommand ShowPanel { get; }

        /// <summary>The options panel of the group, or null when it has none.</summary>
        protected virtual ViewModelBase OptionsPanel => null;

        protected virtual void OnShowPanel()
        {
            var panel = OptionsPanel;
            if (panel != null)
            {
                OptionsPanelService.Instance.Toggle(panel);
            }
        }
    }
}
