using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>A cycleiso decoder input: channel, threshold, hysteresis and inversion.</summary>
    public class CycleIsoDecoderInputViewModel : EdgeDecoderInputViewModel
    {
        public CycleIsoDecoderInputViewModel(DecoderInput input) : base(input)
        {
        }
    }
}
