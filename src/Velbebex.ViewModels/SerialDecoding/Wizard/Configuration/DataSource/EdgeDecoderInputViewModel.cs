namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    public class EdgeDecoderInputViewModel : ThresholdDecoderInputViewModel
    {
    }
}
