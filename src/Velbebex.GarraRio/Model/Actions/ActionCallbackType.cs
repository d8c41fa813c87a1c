namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>What a callback does when its action's event fires.</summary>
    public enum ActionCallbackType
    {
        Save,
        Sound,
        RunExternal,
        ExportDecoder,
        StopCapture
    }
}
