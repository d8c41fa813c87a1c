using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>A analog decoder input: channel, threshold, hysteresis and inversion.</summary>
    public class AnalogDecoderInputViewModel : ThresholdDecoderInputViewModel
    {
        public AnalogDecoderInputViewModel(DecoderInput input) : base(input)
        {
        }
    }
}
