namespace Velbebex.Helpers.Files
{
    /// <summary>A kind of file the program reads or writes.</summary>
    public enum GarraRioFileType
    {
        Data,
        Settings,
        Csv,
        Text,
        Matlab,
        Png,
        Jpeg,
        Bmp,
        Gif,
        Pdf,
    }
}
