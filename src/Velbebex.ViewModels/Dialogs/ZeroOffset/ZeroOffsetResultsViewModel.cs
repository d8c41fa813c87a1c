using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Shown when zeroing failed: the over-range warning (the level found was outside the range a
    /// correction may remove) or the plain failure text, with Retry (Continue) and Cancel.
    /// </summary>
    public class ZeroOffsetResultsViewModel : ViewModelBase
    {
        private readonly ChannelSettingsModel _model;
        private readonly ChannelSettings _channel;
        private ZeroOffsetResult _result;
        private bool _hasFinished;

        public ZeroOffsetResultsViewModel(ChannelSettingsModel model, ChannelSettings channel, ZeroOffsetResult result)
        {
            _model = model;
            _channel = channel;
            _result = result;
            Continue = new RelayCommand(Retry);
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public bool IsOverrangeWarning => _result.IsOverrange;

        /// <summary>The range of levels a zero correction may remove.</summary>
        public Range<EngineeringNumber> OverrangedRange =>
            ChannelValues.Range(-ChannelSettingsModel.MaxZeroOffsetVolts, ChannelSettingsModel.MaxZeroOffsetVolts, "V");

        public EngineeringNumber MeasuredLevel => ChannelValues.Number(_result.MeasuredVolts, "V");

        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        private void Retry()
        {
            _result = _model.MeasureZeroOffset(_channel.Index);
            RaisePropertiesChanged(nameof(IsOverrangeWarning), nameof(MeasuredLevel));
            if (_result.Succeeded) HasFinished = true;
        }
    }
}
