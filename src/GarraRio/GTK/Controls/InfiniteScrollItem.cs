/*
 * A cell that places itself in its parent Gtk.Fixed on a grid whose cell size is its own size
 * request, moving again whenever that request or its Position changes.
 */
using Velbebex.Common.Types.Drawing;

using Gtk;

namespace GarraRio.GTK.Controls
{
  public class InfiniteScrollItem : EventBox
  {
    private Point _position;

    public InfiniteScrollItem()
    {
      _position = new Point(0, 0);
    }

    /// <summary>
    /// Position counts cells, so (3, 1) with a 120 by 100 request lands at (360, 100); outside a
    /// Fixed nothing moves.
    /// </summary>
    private void AdjustPosition()
    {
      if (Parent is not Gtk.Fixed c)
      {
        return;
      }

      c.Move(this, _position.X * WidthRequest, _position.Y * HeightRequest);
      QueueResize();
    }

    public new int WidthRequest
    {
      get => base.WidthRequest;
      set
      {
        base.WidthRequest = value;
        AdjustPosition();
      }
    }

    public new int HeightRequest
    {
      get => base.HeightRequest;
      set
      {
        base.HeightRequest = value;
        AdjustPosition();
      }
    }

    public new void SetSizeRequest(int width, int height)
    {
      base.SetSizeRequest(width, height);
      AdjustPosition();
    }

    public new Point Position
    {
      get => _position;
      set
      {
        _position = value;
        AdjustPosition();
      }
    }
  }
}
