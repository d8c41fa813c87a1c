using Velbebex.Interfaces.DalDefinitions.Probes;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// What a device reports about its supply and its inputs' protection; the capture engine reads
    /// it after each block of a device that offers it.
    /// </summary>
    public interface IDeviceConditions
    {
        /// <summary>The supply state: normal, under-voltage (e.g. USB power too low) or probe over-current.</summary>
        ProbePowerState PowerState { get; }

        /// <summary>Whether the channel's 50 Ω input tripped on overvoltage; it reads nothing until reset.</summary>
        bool IsTripped(int channel);

        /// <summary>Sets whether the channel's input is 50 Ω terminated (only such an input trips).</summary>
        void SetFiftyOhm(int channel, bool fiftyOhm);

        /// <summary>Sets whether the channel's input is limited to the device's 20 MHz bandwidth.</summary>
        void SetBandwidthLimit(int channel, bool limited);

        /// <summary>Re-arms the tripped inputs.</summary>
        void ResetTrips();
    }
}
