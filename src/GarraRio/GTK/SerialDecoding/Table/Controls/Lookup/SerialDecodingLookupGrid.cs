/*
 * A Grid that clamps any width allocation wider than the maximum given at construction down to
 * that maximum before passing it to the base layout.
 */
namespace GarraRio.GTK.SerialDecoding.Table.Controls.Lookup;

using Gdk;
using Gtk;

public class SerialDecodingLookupGrid : Grid
{
  private readonly int _maximumWidth;

  public SerialDecodingLookupGrid(int maximumWidth)
  {
    _maximumWidth = maximumWidth;
  }

  protected override void OnSizeAllocated(Rectangle allocation)
  {
    if (allocation.Width > _maximumWidth)
    {
      allocation.Width = _maximumWidth;
    }

    base.OnSizeAllocated(allocation);
  }
}
