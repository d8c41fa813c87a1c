using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Dialogs.ZeroOffset;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Zero offset: Zero asks the user to short the input, then measures its DC level and stores it as
    /// the channel's correction; Reset clears the correction.
    /// </summary>
    public class ChannelZeroOffsetViewModel : ChannelViewModelBase
    {
        public ChannelZeroOffsetViewModel(ChannelSettings channel)
            : base(channel)
        {
            Zero = new RelayCommand(StartZero, () => Channel.IsEnabled);
            Reset = new RelayCommand(() => Channel.ClearZeroOffset(), () => Channel.IsZeroOffsetActive);
        }

        public ICommand Zero { get; }

        public ICommand Reset { get; }

        public bool IsVisible => Channel.IsAvailable;

        public string ZeroOffsetToolTipId => "ContextHelp.ZeroChannelOffsets";

        private void StartZero()
        {
            var confirmation = new ZeroOffsetConfirmationViewModel(Model, Channel);
            if (!ChannelDialogs.ShowModal(confirmation)) confirmation.Continue.Execute(null);
        }

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName == nameof(ChannelSettings.IsAvailable)) RaisePropertyChanged(nameof(IsVisible));
            ((RelayCommand)Zero).RaiseCanExecuteChanged();
            ((RelayCommand)Reset).RaiseCanExecuteChanged();
        }
    }
}
