using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Masks.Toolbar
{
    /// <summary>
    /// The editor's interaction mode. The only mode is "from channel": the mask is made from a
    /// channel's waveform.
    /// </summary>
    public class MasksInteractionModeViewModel : MasksModelViewModelBase
    {
        private bool _channelModeSelected = true;

        public MasksInteractionModeViewModel(MasksModel model = null) : base(model)
        {
            SelectChannelMode = new RelayCommand(() => ChannelModeSelected = true);
        }

        public ICommand SelectChannelMode { get; }

        public bool ChannelModeSelected
        {
            get => _channelModeSelected;
            private set => SetProperty(ref _channelModeSelected, value);
        }
    }
}
