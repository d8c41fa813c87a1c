namespace Velbebex.Interfaces.DalDefinitions.Probes
{
    /// <summary>Power problems the device reports for its probes or its supply.</summary>
    public enum ProbePowerState
    {
        Normal,
        DeviceUnderVoltage,
        ProbeOverCurrent
    }
}
