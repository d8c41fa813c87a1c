/*
 * A request register for dockable items that adds nothing to its base.
 */
using Velbebex.Helpers.Reactive;

namespace GarraRioViews;

internal sealed class ViewRequestRegister : RequestRegister<IDockableItem>
{
    
}
