using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>An option with a few choices, shown as a row of buttons (e.g. the UART parity).</summary>
    public class ShortEnumAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public ShortEnumAdvancedOptionViewModel(DecoderOption option) : base(option)
        {
            EnumChoices = new ObservableCollection<string>(option.Choices);
        }

        public ObservableCollection<string> EnumChoices { get; }

        public string SelectedValue
        {
            get => Option.Value as string;
            set
            {
                if (value != null && EnumChoices.Contains(value)) Option.Value = value;
            }
        }
    }
}
