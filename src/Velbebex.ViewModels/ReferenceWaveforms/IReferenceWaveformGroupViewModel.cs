namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>A reference waveform's entry in the properties sheet, which puts it in the references' panel.</summary>
    public interface IReferenceWaveformGroupViewModel
    {
    }
}
