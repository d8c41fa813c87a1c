namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    public abstract class ThresholdDecoderInputViewModel : DecoderInputViewModelBase
    {
    }
}
