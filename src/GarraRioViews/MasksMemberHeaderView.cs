/*
 * Masks header that passes its view model, a null key and false to MemberHeaderView.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;

namespace GarraRioViews;

internal sealed class MasksMemberHeaderView : MemberHeaderView
{
    public MasksMemberHeaderView(MasksMemberHeaderViewModel vm) : base(vm, null, false) { }
}
