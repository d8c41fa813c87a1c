/*
 * Gives placeholder view models a view with no children of its own, relying entirely on
 * AdvancedOptionViewBase.
 */
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class PlaceholderAdvancedOptionView : AdvancedOptionViewBase
    {
        public PlaceholderAdvancedOptionView(PlaceholderAdvancedOptionViewModel vm) : base(vm)
        {
        }
    }
}
