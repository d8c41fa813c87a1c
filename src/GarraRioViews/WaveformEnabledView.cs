/*
 * Shows an overlay on/off control: a localised title above a panel with Off and On buttons, both
 * driven by the overlay-enabled view model. The grid's sensitivity and visibility follow the
 * model's IsAvailable and IsVisible. Every widget, binding and theme provider it creates goes into
 * one CompositeDisposable, which is released when the grid is disposed.
 */
using Gtk;

using Velbebex.ViewModels.WaveformOverlay;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using System;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;

namespace GarraRioViews
{
    internal sealed class WaveformEnabledView : Grid
    {
        private readonly WaveformOverlayEnabledViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private Label titleLabel;

        public WaveformEnabledView(WaveformOverlayEnabledViewModel viewModel)
        {
            this.viewModel = viewModel;
            ColumnSpacing = 0;
            // Layout must come first because binding and theming both use titleLabel; Invalidate
            // runs last so any notifications it raises reach the bindings just attached.
            BuildLayout();
            BindViewModel();
            ApplyTheme();
            ((ViewModelBase)this.viewModel).Invalidate();
        }

        private void BuildLayout()
        {
            titleLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Expand = true,
                MarginTop = 15
            };
            disposables.Add(titleLabel);
            ButtonPanel<WaveformOverlayEnabledViewModel> buttonPanel = new ButtonPanel<WaveformOverlayEnabledViewModel>(viewModel)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                ColumnHomogeneous = true,
                MarginTop = 5
            };
            disposables.Add(buttonPanel);
            // Off calls Disable and On calls Enable. The second argument selects the view-model
            // flag tied to each button, and the string is the button label's localisation key.
            buttonPanel.CreateButton(viewModel.Disable, vm => vm.IsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
            buttonPanel.CreateButton(viewModel.Enable, vm => vm.IsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true);
            // The title spans three columns in row 0, and the button panel spans two columns in
            // row 1.
            Attach(titleLabel, 0, 0, 3, 1);
            Attach(buttonPanel, 0, 1, 2, 1);
        }

        private void ApplyTheme()
        {
            ThemedCssProvider item = new ThemedCssProvider();
            item.ThemeWidget(titleLabel);
            disposables.Add(item);
        }

        private void BindViewModel()
        {
            disposables.Add(titleLabel.Localize("WaveformOverlay.Overlay", false));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, new Action<bool>(SetSensitive)));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible, new Action<bool>(SetVisible)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetSensitive(bool sensitive)
        {
            base.Sensitive = sensitive;
        }

        private void SetVisible(bool visible)
        {
            base.Visible = visible;
        }
    }
}
