/*
 * Start-aligned fixed box, 64 by 52, that holds one MoreToolsItemControl built from the given view
 * model and resources, and forwards BetaIconVisible to that control.
 */
using Velbebex.ViewModels.MoreTools;
using GarraRio.GTK.Controls;
using Gtk;
using MVVM = Velbebex.MVVM.GTK;

namespace GarraRio.GTK.MoreTools.ToolsPanel
{
    public class ToolsPanelViewBase : FixedBox
    {
        private bool betaIconVisible;
        private MoreToolsItemControl control;

        public ToolsPanelViewBase(MoreToolsViewModelBase vm, string labelResourceId, string imageResourceId) : base(true, true)
        {
            this.Halign = Align.Start;
            this.WidthRequest = 64;
            this.HeightRequest = 52;
            this.ResizeMode = ResizeMode.Immediate;

            control = new MoreToolsItemControl(vm, labelResourceId, imageResourceId);
            control.WidthRequest = 64;
            Add(control);
        }

        /// <summary>
        /// Only changes are forwarded. The field starts false, so an initial assignment of false
        /// returns early and leaves the control's own value untouched.
        /// </summary>
        public bool BetaIconVisible { get { return this.betaIconVisible; } set { if (this.betaIconVisible == value) return; this.betaIconVisible = value; this.control.BetaIconVisible = this.betaIconVisible; } }
    }
}
