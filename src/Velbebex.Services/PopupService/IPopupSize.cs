namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// A popup's width and height, used to place it.
    /// </summary>
    public interface IPopupSize
    {
        int Width { get; }

        int Height { get; }
    }
}
