/*
 * A fixed-size button that starts mask generation from a channel: 190 by 22 pixels, left-aligned,
 * with a localized label, and connected to the view model's GenerateMask command. The base
 * constructor gets an empty label, and the text comes from the localization subscription.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;
using static System.Linq.Enumerable;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.ButtonExtensions;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    internal sealed class MaskGenerateButton : FixedButton
    {
        private readonly MaskCreatorGenerateViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public MaskGenerateButton(MaskCreatorGenerateViewModel vm) 
            : base("", true, true)
        {
            this.viewModel = vm;
            this.SetupUI();
            this.BindViewModel();
        }

        private void SetupUI()
        {
            this.Halign = Align.Start;
            this.Hexpand = false;
            this.WidthRequest = 190;
            this.HeightRequest = 22;
            this.MarginBottom = 15;

            this.disposables.Add(
                this.Localize("Masks.OptionsPanel.GenerateFromChannel")
            );
        }

        private void BindViewModel()
        {
            // Sensitivity is set once from CanExecute(null) before the observer is attached, so
            // the button starts enabled or disabled according to the command's state at
            // construction.
            this.Sensitive = this.viewModel.GenerateMask.CanExecute(null);
            this.disposables.Add(
                this.AttachObserver(
                    this.viewModel.GenerateMask
                )
            );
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
