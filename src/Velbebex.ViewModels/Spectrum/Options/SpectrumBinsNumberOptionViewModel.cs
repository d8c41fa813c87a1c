/*
 * Steps the spectrum bin count through the model's list of allowed counts. Increase and Decrease
 * move one place along that list, and each change is announced through the model.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>The number of spectrum bins, stepped through the powers of two.</summary>
    public class SpectrumBinsNumberOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumBinsNumberOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
            IncreaseCommand = new RelayCommand(() => Step(1));
            DecreaseCommand = new RelayCommand(() => Step(-1));
        }

        public uint BinsNumber => (uint)Model.NumberOfBins;

        public ICommand IncreaseCommand { get; }
        public ICommand DecreaseCommand { get; }

        private void Step(int direction)
        {
            // The current count is looked up in the allowed list rather than computed from, so
            // only listed counts are ever written.
            int index = Array.IndexOf(SpectrumSettingsModel.BinChoices, Model.NumberOfBins);
            // An unlisted count is treated as the first entry. Increase then writes the second
            // choice, and Decrease writes the first.
            if (index < 0) index = 0;
            index = Math.Max(0, Math.Min(SpectrumSettingsModel.BinChoices.Length - 1, index + direction));
            // The index is clamped to the list bounds, so pressing past either end writes the end
            // value again.
            Model.NumberOfBins = SpectrumSettingsModel.BinChoices[index];
            Model.RaiseChanged();
        }
    }
}
