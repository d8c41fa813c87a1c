using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>A edge decoder input: channel, threshold, hysteresis and inversion.</summary>
    public class EdgeDecoderInputViewModel : AnalogDecoderInputViewModel
    {
        public EdgeDecoderInputViewModel(DecoderInput input) : base(input)
        {
        }
    }
}
