/*
 * Fills an empty slot of the advanced options grid. It only passes its option on to the base
 * class.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>An empty cell of the options grid.</summary>
    public class PlaceholderAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public PlaceholderAdvancedOptionViewModel(DecoderOption option) : base(option)
        {
        }
    }
}
