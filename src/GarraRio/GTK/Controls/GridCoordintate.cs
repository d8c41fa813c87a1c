using Gdk;

namespace GarraRio.GTK.Controls
{
  /// <summary>
  /// Holds the coordinates of a certain item within a grid of user controls.
  /// </summary>
  public class GridCoordintate
  {
    public int Column;
    public int Row;

    /// <summary>
    /// Column is the first argument and row the second, the reverse of the usual row-first order.
    /// </summary>
    public GridCoordintate(int column, int row)
    {
      Column = column;
      Row = row;
    }
  }
}
