/*
 * Settings tool window whose selector rows live in a tree store and are filtered, reset and
 * positioned relative to its parent. Row values come from the states returned by c_PassStateData,
 * and the window moves below the channel selector on request. Deleting it disposes the pass-state
 * objects before GTK continues closing.
 */
using Gdk;
using Gtk;
using System;
using System.Drawing;
using Action = System.Action;
using Color = System.Drawing.Color;

namespace Velbebex
{
    internal sealed partial class SettingsPanel : ToolWindowBase, ISettingsView, IPanelSettings, IPassStateView
    {
        private void OnCollapseToStateReady(object s, EventArgs e)
        {
            this.CollapseToStateReady();
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        private bool s_VisibleTreeModelFilter(TreeModel model, TreeIter iter)
        {
            string titleToAdd = model.GetValue(iter, 1) as string;
            string titleCollumn = model.GetValue(iter, 2) as string;

            // A row is hidden only when columns 1 and 2 both hold exactly the empty string; a
            // missing value, which casts to null, keeps the row visible.
            if ((titleToAdd != string.Empty) || (titleCollumn != string.Empty))
            {                
                return true;
            }
            else
            {
                return false;
            }
        }

        private void hChannelSelectorGroupsSource(object sender, EventArgs e)
        {
           this.CollapseToStateReady();
        }

        private void StartCollapseToStateReady()
        {
            this.m_SelectorStore.SetValues(this.m_ChannelSelectorIter, this.CreateRowValues(string.Empty, this.c_ChannelSelectorPassState));
            this.m_SelectorStore.SetValues(this.m_ViewSelectorIter, this.CreateRowValues(string.Empty));
        }

        private object[] CreateRowValues(String c_PassStateName)
        {
            String[] lStates = c_PassStateData.GetStates();
            // Slot 4 of the five-element row stays null, and GetStates must return at least three
            // entries or indexing throws IndexOutOfRangeException.
            object[] values = new object[5];

            values[0] = c_PassStateName;
            values[1] = lStates[0];
            values[2] = lStates[1];
            values[3] = lStates[2];
            return values;
        }

        private void OnChannelSelectorMoveReady(object s, EventArgs e)
        {
            int px;
            int py;

            this.m_ParentWindow.GetPosition(out px, out py);

            Gdk.Rectangle WindowRectangle = hChannelSelector.Allocation;
            py += WindowRectangle.Top + 31;
            // Example: parent at (200,100), selector allocated at (40,10) with width 80 gives py =
            // 100+10+31 = 141 and px = 200+40+40 = 280.
            px += WindowRectangle.Left + (WindowRectangle.Width) / 2;

            if (px < 0)
            {
                px = 0;
            }

            if (py < 0)
            {
                py = 0;
            }
             
            this.Move(px, py);
        }       

        public void UpdateXAxisIndicatorColor(Color color)
        {

        }

        public void UpdatePhaseIndicatorColor(Color color)
        {

        }

        protected override bool OnDeleteEvent(Event evnt)
        {
            c_ChannelSelectorPassState.GetPrimary().Dispose();
            c_ChannelSelectorPassState.GetSecondary().Dispose();
            c_ViewSelectorPassState.GetPrimary().Dispose();
            c_ViewSelectorPassState.GetSecondary().Dispose();
            c_PassStateData.Dispose();
            // Returning false lets GTK run its default delete handling after the disposals.
            return false;
       }
    }
}
