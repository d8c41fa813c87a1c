/*
 * Shows a two-button Off/On choice for the mask options panel, built with a ButtonPanel bound to
 * the same view model. Each button gets a view model command, a selector for the flag that marks
 * it as the current choice (IsDisabled or IsEnabled) and a localization key. Invalidate runs only
 * after SetupUI has created both buttons.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Masks.OptionsPanel;
using GarraRioViews;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.ButtonExtensions;
using static System.Linq.Enumerable;

namespace GarraRio.GTK.Masks.OptionsPanel
{
    public class MaskOptionsPanelEnabledView : Grid
    {
        private readonly MaskOptionsPanelEnabledViewModel viewModel;
        private ButtonPanel<MaskOptionsPanelEnabledViewModel> buttons;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public MaskOptionsPanelEnabledView(MaskOptionsPanelEnabledViewModel vm)
        {
            this.viewModel = vm;
            this.SetupUI();
            this.viewModel.Invalidate();
        }

        private void SetupUI()
        {
            // ColumnHomogeneous gives both buttons the same column width, so Off and On appear
            // equal in size.
            this.buttons = new ButtonPanel<MaskOptionsPanelEnabledViewModel>(this.viewModel)
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                ColumnHomogeneous = true
            };
            this.disposables.Add(this.buttons);

            // The two calls differ only in command, selector, key and the fifth and sixth
            // arguments, which are swapped (true, false for Off; false, true for On).
            // HeightRequest is set again on each returned button to keep it at the panel's 22
            // pixels.
            this.buttons.CreateButton(
                this.viewModel.Disable,
                x => x.IsDisabled,
                "CommonTerms.Off",
                -1,
                true,
                false,
                -1,
                -1,
                false,
                true
            ).HeightRequest = 22;

            this.buttons.CreateButton(
                this.viewModel.Enable,
                x => x.IsEnabled,
                "CommonTerms.On",
                -1,
                false,
                true,
                -1,
                -1,
                false,
                true
            ).HeightRequest = 22;

            this.Attach(this.buttons, 0, 0, 1, 1);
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
