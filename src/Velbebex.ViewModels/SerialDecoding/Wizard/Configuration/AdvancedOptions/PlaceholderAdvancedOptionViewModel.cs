namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class PlaceholderAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
    }
}
