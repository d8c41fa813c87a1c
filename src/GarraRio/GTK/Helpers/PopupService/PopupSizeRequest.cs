/*
 * Holds a fixed width and height as an IPopupSize, so that a requested size can take the place of
 * a popup's measured size when its position is computed.
 */
using Velbebex.Services.PopupService;

namespace GarraRio.GTK.Helpers.PopupService;

public class PopupSizeRequest : IPopupSize
{
    private readonly int width;
    private readonly int height;

    public int Width => width;

    public int Height => height;

    public PopupSizeRequest(int widthRequest, int heightRequest)
    {
        width = widthRequest;
        height = heightRequest;
    }
}
