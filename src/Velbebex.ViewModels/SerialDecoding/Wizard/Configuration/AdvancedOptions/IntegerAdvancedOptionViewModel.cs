namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class IntegerAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
    }
}
