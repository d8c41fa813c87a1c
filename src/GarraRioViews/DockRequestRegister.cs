/*
 * A request register for dockable items that also carries a grid column and row, stored without
 * any checks.
 */
using Velbebex.Helpers.Reactive;
namespace GarraRioViews;

internal sealed class DockRequestRegister : RequestRegister<IDockableItem>
{
    private int _column;
    private int _row;

    public int Column
    {
        get => _column;
        set => _column = value;
    }

    public int Row
    {
        get => _row;
        set => _row = value;
    }
}
