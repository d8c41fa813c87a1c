namespace Velbebex.ViewModels.LeftNavigation
{
    /// <summary>
    /// The sections of the properties sheet (the navigation on the left of the main window), in
    /// the order they are shown.
    /// </summary>
    public enum LeftNavigationSection
    {
        Channels,
        DigitalPorts,
        SignalGenerator,
        DemoSignals,
        MathsChannels,
        ReferenceWaveforms,
        SerialDecoders,
        DeepMeasure,
        DigitalGroups,
        Masks,
        Actions,
    }
}
