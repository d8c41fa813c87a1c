using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Asks the user to short the channel's input. Continue measures the input's DC level and stores
    /// it as the channel's correction; when that fails (over-range or no signal) the results dialog
    /// shows the warning and offers a retry.
    /// </summary>
    public class ZeroOffsetConfirmationViewModel : ViewModelBase
    {
        private readonly ChannelSettingsModel _model;
        private readonly ChannelSettings _channel;
        private bool _hasFinished;

        public ZeroOffsetConfirmationViewModel(ChannelSettingsModel model, ChannelSettings channel)
        {
            _model = model;
            _channel = channel;
            Continue = new RelayCommand(Measure);
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public string ChannelName => _channel.Name;

        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        /// <summary>True once the dialog should close.</summary>
        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        /// <summary>The last measurement's outcome.</summary>
        public ZeroOffsetResult Result { get; private set; }

        private void Measure()
        {
            Result = _model.MeasureZeroOffset(_channel.Index);
            HasFinished = true;
            if (!Result.Succeeded)
            {
                ChannelDialogs.ShowModal(new ZeroOffsetResultsViewModel(_model, _channel, Result));
            }
        }
    }
}
