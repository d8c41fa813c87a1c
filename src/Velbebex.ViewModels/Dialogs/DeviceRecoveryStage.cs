namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>Where the recovery of a lost device has got to.</summary>
    public enum DeviceRecoveryStage
    {
        DeviceLost,
        WaitingForReconnect,
        RecoveryStarted,
        ConflictEncountered,
        ReconnectSuccessful,
        OpenSucessful,
        RecoveryFailed,
        Cancelled
    }
}
