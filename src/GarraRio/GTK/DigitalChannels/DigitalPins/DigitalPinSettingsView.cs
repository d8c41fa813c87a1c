/*
 * Builds the settings panel for one digital pin. An inner grid with a margin of 10 stacks, from
 * top to bottom, an invert caption, an Off/On button pair, a colour caption and a colour selector.
 * The two buttons call the view model's SetInvertedOff and SetInvertedOn commands and read
 * IsNotInverted and IsInverted to show which one is selected. The selector is bound to Colour.
 * Construction must create the controls first, because theming and localization both use the
 * labels. The button panel, selector, theme provider and localization handles all go into one
 * CompositeDisposable that Dispose releases.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using GarraRioViews;

namespace GarraRio.GTK.DigitalChannels.DigitalPins
{
    public class DigitalPinSettingsView : Grid
    {
        private readonly DigitalPinSettingsViewModel viewModel;
        private readonly CompositeDisposable disposables;
        private Grid contentGrid;
        private Label invertLabel;
        private Label colourLabel;
        private ButtonPanel<DigitalPinSettingsViewModel> invertButtons;
        private ColorSelectControl<DigitalPinSettingsViewModel> colourSelector;
        private ThemedCssProvider themeProvider;

        public DigitalPinSettingsView(DigitalPinSettingsViewModel vm)
        {
            this.viewModel = vm;
            this.disposables = new CompositeDisposable();
            this.CreateControls();
            this.ApplyTheme();
            this.LocalizeLabels();
        }

        private void CreateControls()
        {
            this.contentGrid = new Grid
            {
                Margin = 10
            };
            // This grid is the only child of the outer grid, at column 0, row 0. All controls go
            // into it so that its margin pads them as a group.
            base.Attach(this.contentGrid, 0, 0, 1, 1);
            this.invertLabel = new Label
            {
                Halign = Align.Start
            };
            this.contentGrid.Attach(this.invertLabel, 0, 0, 1, 1);
            this.invertButtons = new ButtonPanel<DigitalPinSettingsViewModel>(this.viewModel)
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                WidthRequest = 126,
                MarginTop = 5,
                ColumnHomogeneous = true
            };
            this.disposables.Add(this.invertButtons);
            // The Off button shows as selected while IsNotInverted holds, and the On button while
            // IsInverted holds, so the pair works as a single two-way switch.
            this.invertButtons.CreateButton(this.viewModel.SetInvertedOff, vm => vm.IsNotInverted, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;
            this.invertButtons.CreateButton(this.viewModel.SetInvertedOn, vm => vm.IsInverted, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;
            this.contentGrid.Attach(this.invertButtons, 0, 1, 1, 1);
            this.colourLabel = new Label
            {
                Halign = Align.Start,
                MarginTop = 15
            };
            this.contentGrid.Attach(this.colourLabel, 0, 2, 1, 1);
            // The expression vm => vm.Colour names the view model property that the selector is
            // bound to.
            this.colourSelector = new ColorSelectControl<DigitalPinSettingsViewModel>(this.viewModel, vm => vm.Colour, null)
            {
                HeightRequest = 22,
                MarginTop = 5,
                WidthRequest = 59,
                Halign = Align.Start,
                Hexpand = true
            };
            this.disposables.Add(this.colourSelector);
            this.contentGrid.Attach(this.colourSelector, 0, 3, 1, 1);
        }

        private void ApplyTheme()
        {
            this.themeProvider = new ThemedCssProvider();
            // The provider goes into disposables so that it is released together with the controls
            // it themes.
            this.disposables.Add(this.themeProvider);
            this.themeProvider.ThemeWidget(this.invertLabel);
            this.themeProvider.ThemeWidget(this.colourLabel);
        }

        private void LocalizeLabels()
        {
            // Each Localize call returns a handle, which is kept in disposables so it is released
            // together with the view.
            this.disposables.Add(this.invertLabel.Localize("DigitalPorts.Invert", false));
            this.disposables.Add(this.colourLabel.Localize("CommonTerms.Colour", false));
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
