namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>How the save callback names its files: a new numbered file each time, or one file overwritten.</summary>
    public enum ActionSavePreference
    {
        NewFile,
        Overwrite
    }
}
