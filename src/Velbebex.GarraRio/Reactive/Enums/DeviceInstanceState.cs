namespace Velbebex.GarraRio.Reactive.Enums
{
    /// <summary>State of a device in the device selection list.</summary>
    public enum DeviceInstanceState
    {
        None,
        Adding,
        LoadState,
        SelectedReady,
        SelectedWithFailure,
        SelectedBootedWithKernel,
        OpeningInProgress,
        OpeningRetry,
        OpeningFailedWithError,
        OpeningIgnored,
        Open,
        Unsupported,
        SeenAndRejected
    }
}
