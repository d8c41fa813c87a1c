using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The intelligent probe the device reports on this input: its name and calibration (which zeroes
    /// the channel through the probe).
    /// </summary>
    public class VelbebexConnectProbeOptionViewModel : ChannelViewModelBase
    {
        public VelbebexConnectProbeOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            CalibrateProbe = new RelayCommand(Calibrate, () => IsCalibrationAvailable);
        }

        public string ProbeName => Channel.ConnectedProbeName ?? string.Empty;

        public bool IsAvailable => !string.IsNullOrEmpty(Channel.ConnectedProbeName);

        public bool IsCalibrationAvailable => IsAvailable && Channel.IsEnabled;

        public ICommand CalibrateProbe { get; }

        private void Calibrate() => Model.MeasureZeroOffset(Channel.Index);

        protected override void OnChannelChanged(string propertyName)
        {
            base.OnChannelChanged(propertyName);
            ((RelayCommand)CalibrateProbe).RaiseCanExecuteChanged();
        }
    }
}
