using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>
    /// The seam between the generator settings and the device: the device stand-in (or a real
    /// driver) implements it to receive every change the user makes.
    /// </summary>
    public interface ISignalGeneratorOutput
    {
        /// <summary>Called with the settings after each change (and when an arbitrary waveform is applied).</summary>
        void Apply(SignalGeneratorSettings settings);

        /// <summary>A software ("Trigger now") trigger.</summary>
        void TriggerNow();

        /// <summary>
        /// The scope triggered at this sample of the block the device returned (before it is cut
        /// and scaled): a generator that waits for the scope's trigger starts there.
        /// </summary>
        void ScopeTriggered(CaptureBlock block, int triggerIndex);
    }
}
