/*
 * Base for inputs that turn a signal into bits. It edits the input's threshold and hysteresis in
 * volts, either through typed values or fixed-step commands, and it edits the input's invert flag.
 * Every write goes through a helper that rounds and clamps the value, stores it in the
 * DecoderInput and raises the matching property. The editors are enabled only once the input has a
 * source.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>An input turned into bits by a threshold with hysteresis, inverted where set.</summary>
    public abstract class ThresholdDecoderInputViewModel : DecoderInputViewModelBase
    {
        protected ThresholdDecoderInputViewModel(DecoderInput input) : base(input.Name, input.IsRequired)
        {
            Input = input;
            FillSources(input);
            // The threshold steps by 0.1 V and the hysteresis by 0.05 V. The helpers clamp the
            // result, so a step at a limit leaves the value at that limit.
            IncreaseThreshold = new RelayCommand(() => SetThreshold(Input.Threshold + 0.1));
            DecreaseThreshold = new RelayCommand(() => SetThreshold(Input.Threshold - 0.1));
            IncreaseHysteresis = new RelayCommand(() => SetHysteresis(Input.Hysteresis + 0.05));
            DecreaseHysteresis = new RelayCommand(() => SetHysteresis(Input.Hysteresis - 0.05));
            // Invalidate refreshes IsInverted and IsNotInverted together.
            InvertOn = new RelayCommand(() => { Input.Invert = true; Invalidate(); });
            InvertOff = new RelayCommand(() => { Input.Invert = false; Invalidate(); });
        }

        public DecoderInput Input { get; }

        public EngineeringNumber Threshold
        {
            get => new EngineeringNumber(Input.Threshold, "V");
            set { if (value != null && value.IsValid) SetThreshold(value.Value); }
        }

        public Range<EngineeringNumber> ThresholdRange => new Range<EngineeringNumber>(new EngineeringNumber(-50, "V"), new EngineeringNumber(50, "V"));

        public EngineeringNumber Hysteresis
        {
            get => new EngineeringNumber(Input.Hysteresis, "V");
            set { if (value != null && value.IsValid) SetHysteresis(value.Value); }
        }

        public Range<EngineeringNumber> HysteresisRange => new Range<EngineeringNumber>(new EngineeringNumber(0, "V"), new EngineeringNumber(10, "V"));

        public ICommand IncreaseThreshold { get; }

        public ICommand DecreaseThreshold { get; }

        public ICommand IncreaseHysteresis { get; }

        public ICommand DecreaseHysteresis { get; }

        public ICommand InvertOn { get; }

        public ICommand InvertOff { get; }

        public bool IsInverted => Input.Invert;

        public bool IsNotInverted => !Input.Invert;

        /// <summary>
        /// A negative Source means no channel is assigned, which disables all three editors.
        /// </summary>
        public bool ThresholdEnabled => Input.Source >= 0;

        public bool HysteresisEnabled => Input.Source >= 0;

        public bool InvertEnabled => Input.Source >= 0;

        private void SetThreshold(double v)
        {
            // Rounds to six decimals to drop floating-point drift, then clamps to the range -50 to
            // 50. For example, 49.95 + 0.1 gives 50.05, and 50 is stored.
            Input.Threshold = System.Math.Max(-50, System.Math.Min(50, System.Math.Round(v, 6)));
            RaisePropertyChanged(nameof(Threshold));
        }

        private void SetHysteresis(double v)
        {
            // Rounds, then clamps to the range 0 to 10. For example, 0.02 - 0.05 gives -0.03, and
            // 0 is stored.
            Input.Hysteresis = System.Math.Max(0, System.Math.Min(10, System.Math.Round(v, 6)));
            RaisePropertyChanged(nameof(Hysteresis));
        }
    }
}
