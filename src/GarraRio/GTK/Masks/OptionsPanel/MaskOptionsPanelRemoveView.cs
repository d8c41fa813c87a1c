/*
 * Provides the delete button for the mask options panel: one full-width button with a localized
 * label, connected to the view model's Remove member. The observer attachment and the localization
 * subscription are kept in the composite and released with the view.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.Masks.OptionsPanel;
using static Velbebex.MVVM.GTK.ButtonExtensions;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRio.GTK.Masks.OptionsPanel
{
    public class MaskOptionsPanelRemoveView : EventBox
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly MaskOptionsPanelRemoveViewModel viewModel;
        private FixedButton button;

        public MaskOptionsPanelRemoveView(MaskOptionsPanelRemoveViewModel vm)
        {
            this.viewModel = vm;

            this.SetupUI();
            this.BindViewModel();
        }

        private void SetupUI()
        {
            // The box fills and expands horizontally and keeps a 15-pixel bottom margin, and the
            // button is centered vertically inside it at the same 22-pixel height.
            this.HeightRequest = 22;
            this.Valign = Align.Fill;
            this.Halign = Align.Fill;
            this.Hexpand = true;
            this.MarginBottom = 15;

            this.button = new FixedButton(
                true,
                true
            )
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = true
            };

            this.disposables.Add(this.button);

            this.Add(this.button);
            this.ShowAll();
        }

        private void BindViewModel()
        {
            // Here the observer is attached before the label is localized; both calls return
            // disposables that are held until the view is disposed.
            this.disposables.Add(this.button.AttachObserver(this.viewModel.Remove));
            this.disposables.Add(this.button.Localize("Masks.OptionsPanel.DeleteButton"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
