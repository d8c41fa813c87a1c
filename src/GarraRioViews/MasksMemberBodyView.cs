/*
 * Shows a masks member body through the shared MemberBodyWidget, unchanged.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;

namespace GarraRioViews;

internal sealed class MasksMemberBodyView : MemberBodyWidget
{
    public MasksMemberBodyView(MasksMemberBodyViewModel vm) : base(vm)
    {
    }
}
