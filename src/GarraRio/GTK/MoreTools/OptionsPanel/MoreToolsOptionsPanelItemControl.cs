/*
 * Options-panel entry that puts a view model's PressButton command on a MoreToolsWidget button.
 * The button's sensitivity starts from CanExecute, and the command observer's subscription is held
 * in Disposable and released on disposal. The constructor stores the view model and binds before
 * it calls Invalidate on it, so the button is already attached when that runs.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.MoreTools;
using Velbebex.MVVM.GTK;
using MVVM=Velbebex.MVVM.GTK;
using Gtk;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRio.GTK.MoreTools.OptionsPanel
{
    public class MoreToolsOptionsPanelItemControl : MoreToolsWidget
    {
        private readonly MoreToolsViewModelBase viewModel;

        public MoreToolsOptionsPanelItemControl(MoreToolsViewModelBase vm, string labelResourceId, string imageResourceId) : base(labelResourceId, imageResourceId, "IconsImages.BetaIcon_216x136", 54, 34)
        {
            this.viewModel = vm;
            this.InitialiseBindings();
            vm.Invalidate();
        }

        #region private methods

        private void InitialiseBindings()
        {
            // Sensitivity is set by hand once here, before the observer is attached.
            ThemedButton.Sensitive = this.viewModel.PressButton.CanExecute(null);
            Disposable.Add(this.ThemedButton.AttachObserver(this.viewModel.PressButton));
        }

        #endregion

        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            // Left-button (1) releases are reported as handled without calling the base handler,
            // which stops GTK from propagating them further; other buttons fall through to the
            // base.
            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
