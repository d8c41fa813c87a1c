/*
 * Builds one full-width button for the mask options panel, gives it a localized label and connects
 * it to the view model's MaskEditor member. SetupUI must run before BindViewModel because both
 * binding calls use the button field that SetupUI creates. Everything put in the composite is
 * released together when the widget is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.Masks.OptionsPanel;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.ButtonExtensions;

namespace GarraRio.GTK.Masks.OptionsPanel
{
    public class MaskOptionsPanelEditorButtonView : EventBox
    {
        private readonly MaskOptionsPanelEditorButtonViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private FixedButton button;

        public MaskOptionsPanelEditorButtonView(MaskOptionsPanelEditorButtonViewModel vm)
        {
            this.viewModel = vm;
            this.SetupUI();
            this.BindViewModel();
        }

        private void SetupUI()
        {
            this.Halign = Align.Fill;
            this.Valign = Align.Start;
            this.Hexpand = false;
            this.Vexpand = false;
            // The 15-pixel top margin separates the button from the widget above it; the box does
            // not expand, while the button fills it horizontally.
            this.MarginTop = 15;

            this.button = new FixedButton(
                true,
                true
            )
            {
                HeightRequest = 22,
                Valign = Align.Start,
                Halign = Align.Fill,
                Hexpand = true,
                Vexpand = false
            };
            this.disposables.Add(this.button);

            this.Add(this.button);
            // GTK widgets start hidden, so ShowAll is needed for the button added just before to
            // appear.
            this.ShowAll();
        }

        private void BindViewModel()
        {
            this.disposables.Add(this.button.Localize("Masks.OptionsPanel.EditorButton"));
            this.disposables.Add(this.button.AttachObserver(this.viewModel.MaskEditor));
        }

        /// <summary>
        /// The button, the localization and the observer attachment are released only when
        /// disposing is true; otherwise only the base cleanup runs.
        /// </summary>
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
