using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>Read-only figures of the spectrum: bin width, number of bins, collection time and time gate.</summary>
    public class SpectrumCurrentSettingsInfoViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumCurrentSettingsInfoViewModel(SpectrumSettingsModel model) : base(model)
        {
        }

        public EngineeringNumber BinWidth => new EngineeringNumber(Model.BinWidth, "Hz");

        public uint NumberOfBins => (uint)Model.NumberOfBins;

        public EngineeringNumber CollectionTime => new EngineeringNumber(Model.CollectionTime, "s");

        /// <summary>The time gate: the span of samples the FFT uses.</summary>
        public EngineeringNumber TimeGate => new EngineeringNumber(Model.CollectionTime, "s");

        /// <summary>Warns when one collection takes longer than a second.</summary>
        public bool IsCollectionTimeWarningRequired => Model.CollectionTime > 1;

        public bool IsTimeGateVisible => true;

        public bool IsNumberOfBinsVisible => true;
    }
}
