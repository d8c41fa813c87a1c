/*
 * Start-aligned "more tools" button, 64 by 52, whose clicks on ThemedButton execute the view
 * model's ShowPanel command. The click handler is attached after base initialisation and detached
 * on disposal, so the two must stay paired. Left-button releases are reported as handled and go no
 * further.
 */
using System;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.MoreTools;
using MVVM=Velbebex.MVVM.GTK;
using Gtk;
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRio.GTK.MoreTools.ToolsPanel
{
    public class MoreToolsToolsPanelView : MoreToolsWidget
    {
        private readonly MoreToolsToolsPanelViewModel vm;

        public MoreToolsToolsPanelView(MoreToolsToolsPanelViewModel vm) : base("Toolbars.MoreTools.Label", "IconsImages.MoreTools_More_alpha_216x88", "IconsImages.BetaIcon_216x88", 54, 22)
        {
            // A null view model fails here straight away, not later at the first click.
            this.vm = vm ?? throw new ArgumentNullException(nameof(vm));
            this.Halign = Align.Start;
            this.WidthRequest = 64;
            this.HeightRequest = 52;
            this.ResizeMode = ResizeMode.Immediate;
        }

        #region overrides

        protected override void InitializeComponents()
        {
            base.InitializeComponents();
            this.ThemedButton.Clicked += this.ThemedButton_Clicked;
        }

        /// <summary>
        /// The left-button release that opened the panel stops here, so the main window does not
        /// take it as a click outside the panel and close it again.
        /// </summary>
        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler added in InitializeComponents, so the button stops calling
                // into the view model.
                this.ThemedButton.Clicked -= this.ThemedButton_Clicked;
            }
            base.Dispose(disposing);
        }


        #endregion

        #region private methods

        private void ThemedButton_Clicked(object sender, EventArgs e)
        {
            // CanExecute is not checked here, and the command receives a null parameter.
            vm.ShowPanel.Execute(null);
        }

        #endregion
    }
}
