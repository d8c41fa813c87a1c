/*
 * Lets the user step the number of decades on the logarithmic X axis up or down by one through two
 * commands, writing into the shared settings model and raising its Changed event so every option
 * bound to that model refreshes.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>Number of decades the logarithmic X axis shows (1 to 10); enabled with a logarithmic X scale.</summary>
    public class SpectrumNumberOfDecadesOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumNumberOfDecadesOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
            IncreaseCommand = new RelayCommand(() => SetDecades(Model.Decades + 1));
            DecreaseCommand = new RelayCommand(() => SetDecades(Model.Decades - 1));
        }

        public int DecadesNumber => Model.Decades;

        public bool IsEnabled => Model.XScale == "Logarithmic";

        public ICommand IncreaseCommand { get; }
        public ICommand DecreaseCommand { get; }

        private void SetDecades(int value)
        {
            // Out-of-range steps are dropped without any change: at 10, Increase computes 11 and
            // returns before the model is touched.
            if (value < 1 || value > 10) return;
            Model.Decades = value;
            Model.RaiseChanged();
        }
    }
}
