namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// The edges, in screen coordinates, of what a popup is placed against.
    /// </summary>
    public interface IPopupParent
    {
        int Left { get; }

        int Right { get; }

        int Top { get; }

        int Bottom { get; }
    }
}
