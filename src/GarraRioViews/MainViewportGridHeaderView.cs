/*
 * Grid header built like the graph header, with NoShowAll set so that ShowAll calls on its
 * ancestors skip it.
 */
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace GarraRioViews;

internal sealed class MainViewportGridHeaderView : MemberHeaderView
{
    public MainViewportGridHeaderView(MainViewportGridHeaderViewModel vm) : base(vm, null, false) { NoShowAll = true; }
}
