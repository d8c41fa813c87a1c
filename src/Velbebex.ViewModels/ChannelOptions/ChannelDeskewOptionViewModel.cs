/*
 * Edits the channel's deskew time. The on and off commands set IsDeskewEnabled. The up and down
 * commands add or subtract StepSeconds and can run only while deskew is on. CurrentValue shows and
 * accepts the value in seconds. Every channel change re-queries the up and down commands.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Deskew: a time shift of the channel's samples, ±1 µs in steps of 1 ns.
    /// </summary>
    public class ChannelDeskewOptionViewModel : ChannelViewModelBase
    {
        private const double StepSeconds = 1e-9;

        public ChannelDeskewOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            OnCmd = new RelayCommand(() => Channel.IsDeskewEnabled = true);
            OffCmd = new RelayCommand(() => Channel.IsDeskewEnabled = false);
            // Example: from 250 ns, one Up gives 251 ns. This class applies no clamp to the
            // stepped value.
            UpCmd = new RelayCommand(() => Channel.DeskewSeconds += StepSeconds, () => Channel.IsDeskewEnabled);
            DownCmd = new RelayCommand(() => Channel.DeskewSeconds -= StepSeconds, () => Channel.IsDeskewEnabled);
        }

        public ICommand OnCmd { get; }

        public ICommand OffCmd { get; }

        public ICommand UpCmd { get; }

        public ICommand DownCmd { get; }

        public bool IsOn => Channel.IsDeskewEnabled;

        public bool IsOff => !Channel.IsDeskewEnabled;

        public EngineeringNumber CurrentValue
        {
            get => ChannelValues.Number(Channel.DeskewSeconds, "s");
            set
            {
                // A null entry is ignored; a typed value is written as given, in seconds.
                if (value != null) Channel.DeskewSeconds = value.Value;
            }
        }

        public Range<EngineeringNumber> Range => ChannelValues.Range(-1e-6, 1e-6, "s");

        public string DeskewToolTipId => "ContextHelp.ChannelDeskew";

        public string HelpHyperlink => string.Empty;

        protected override void OnChannelChanged(string propertyName)
        {
            // Base handling runs first. The casts hold because both commands are built as
            // RelayCommand in the constructor. Raising CanExecuteChanged after each change lets
            // the buttons grey out once deskew is switched off.
            base.OnChannelChanged(propertyName);
            ((RelayCommand)UpCmd).RaiseCanExecuteChanged();
            ((RelayCommand)DownCmd).RaiseCanExecuteChanged();
        }
    }
}
