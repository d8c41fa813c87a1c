namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    public class AnalogDecoderInputViewModel : ThresholdDecoderInputViewModel
    {
    }
}
