/*
 * Options-panel row that fills the width at a height of 64 and holds a grid: a favourite star in
 * column 0 and a MoreToolsOptionsPanelItemControl in column 1, both driven by one view model. The
 * star's subscriptions are collected in a CompositeDisposable that is released on disposal, and
 * BetaIconVisible is forwarded to the item control.
 */
using Gtk;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using MVVM = Velbebex.MVVM.GTK;

namespace GarraRioViews
{
    internal class OptionsToolPanelBase : FixedBox
    {
        private readonly CompositeDisposable Disposable;
        private MoreToolsOptionsPanelItemControl control;
        private bool betaIconVisible = false;

        public OptionsToolPanelBase(MoreToolsViewModelBase vm, string labelResourceId, string imageResourceId) : base(true, true)
        {
            Disposable = new CompositeDisposable();
            this.Halign = Align.Fill;
            this.Hexpand = true;
            this.Vexpand = false;
            this.HeightRequest = 64;

            var grid = new Grid();

            // The star starts marked only when the tool is both a favourite and enabled.
            var favouriteStarButton = new GarraRio.GTK.Controls.Themed.FavouriteStarButton(vm.IsFavourite && vm.IsEnabled);
            grid.Attach(favouriteStarButton, 0, 0, 1, 1);
            this.Disposable.Add(favouriteStarButton.AttachObserver(vm.PressFavourite, favouriteStarButton.OnSensitiveChanged));
            // Applies PressFavourite's current CanExecute to the star straight away.
            favouriteStarButton.OnSensitiveChanged(vm.PressFavourite.CanExecute(null));
            // Links the star's IsFavourite to vm.IsFavourite, and keeps the subscription so that
            // disposal ends it.
            Disposable.Add(favouriteStarButton.AttachPropertyUp(vm, () => favouriteStarButton.IsFavourite, () => vm.IsFavourite));

            control = new MoreToolsOptionsPanelItemControl(vm, labelResourceId, imageResourceId) { HeightRequest = 64 };
            grid.Attach(control, 1, 0, 1, 1);
            this.Add(grid);
        }

        /// <summary>
        /// Only changes reach the control, so an initial assignment of false does nothing.
        /// </summary>
        public bool BetaIconVisible { get { return this.betaIconVisible; } set { if (this.betaIconVisible == value) return; this.betaIconVisible = value; this.control.BetaIconVisible = this.betaIconVisible; } }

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
