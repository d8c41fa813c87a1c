/*
 * Shows one setup wizard row in a grid: a toggle button with the channel name, an autocomplete
 * list box, then labels for range minimum, range maximum, coupling and probe name in columns 0 to
 * 5. Name, probe name, range and coupling follow the view model through bindings. IsPresetVisible,
 * IsOnVisible and IsEnabled all go to SetIsRowEnabled, which places the On or Off label in column
 * 2, sets the opacity of the value labels and sets the toggle state. A click on the toggle runs
 * vm.EnabledCommand and does not change the toggle itself. Everything created here is released
 * through one CompositeDisposable.
 */
using Gtk;
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.SetupWizard;


namespace GarraRioViews
{
    internal sealed class SetupWizardItemView : Grid
    {
        private readonly SetupWizardItemViewModel vm;
        private Label lblRangeMin;
        private Label lblProbeName;
        private Label lblRangeMax;
        private Label lblRangeCoupling;
        private UnitSourceToggleButton btnEnable;
        private Label lblSettingOnValue;
        private Label lblSettingOffValue;
        private readonly CompositeDisposable dispose = new CompositeDisposable();

        public SetupWizardItemView(SetupWizardItemViewModel vm)
        {
            this.vm = vm;
            Setup();
            // Observe must follow Setup, because its callbacks write to the labels and button that
            // Setup creates.
            Observe();
        }
        
        private void Observe() 
        {            
            dispose.Add(vm.AttachMethodUp(
                () => vm.Name, (val) => btnEnable.Label = val));
            dispose.Add(vm.AttachMethodUp(
                () => vm.ProbeName, (val) => lblProbeName.Text = val));
            dispose.Add(vm.AttachMethodUp(
                () => vm.RangeMin, (val) => lblRangeMin.Text = val));
            dispose.Add(vm.AttachMethodUp(
                () => vm.RangeMax, (val) => lblRangeMax.Text = val));
            // Coupling is used as a localization key, not as display text, both here and in Setup.
            dispose.Add(vm.AttachMethodUp(
                () => vm.Coupling, (val) => lblRangeCoupling.Localize(val)));
            // All three flags go to the same method, because it reads all of them together to
            // decide the row's layout.
            dispose.Add(vm.AttachMethodUp(
                () => vm.IsPresetVisible, (_) => SetIsRowEnabled()));            
            dispose.Add(vm.AttachMethodUp(
                () => vm.IsOnVisible, (_) => SetIsRowEnabled()));
            dispose.Add(vm.AttachMethodUp(
                () => vm.IsEnabled, (_) => SetIsRowEnabled()));
        }

        private void Setup()
        {
            Halign = Align.Start;
            // The toggle starts in the vm.IsEnabled state, and SetIsRowEnabled keeps it in that
            // state afterwards.
            btnEnable = new UnitSourceToggleButton(vm.Name, 60, 22, PanelKind.Tertiary, null, vm.IsEnabled)
            {
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = true,
                Vexpand = false,
                Ellipsize = Pango.EllipsizeMode.End,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Margin = 5
            };
            dispose.Add(btnEnable);
            btnEnable.Clicked += BtnEnable_Clicked;
            // Runs Cleanup when the collection is disposed, which unhooks the click handler added
            // on the line above.
            dispose.Add(Disposable.Create(Cleanup));
            //probe arrangement
            var probeArrangementView = new SetupWizardAutoCompleteListBoxView(vm.AutoCompleteListBoxVm)
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 22,
                WidthRequest = 192,
                Hexpand = false,
                Vexpand = false
            };
            dispose.Add(probeArrangementView);
            //setup on/off label placeholder
            lblSettingOnValue = new Label() 
            { 
                WidthRequest = 60,
                MarginLeft = 5,
                MarginRight = 5,
            };
            dispose.Add(lblSettingOnValue);
            // The On and Off labels are created but not attached here. Only SetIsRowEnabled puts
            // them into the grid.
            dispose.Add(lblSettingOnValue.Localize("CommonTerms.On"));            
            lblSettingOffValue = new Label()
            { 
                WidthRequest = 60,
                MarginLeft = 5,
                MarginRight = 5
            };
            dispose.Add(lblSettingOffValue);
            dispose.Add(lblSettingOffValue.Localize("CommonTerms.Off"));
            //lblRangeMin
            lblRangeMin = new Label()
            {
                Text = vm.RangeMin,
                WidthRequest = 60,
                MarginLeft = 5,
                MarginRight = 5
            };
            dispose.Add(lblRangeMin);
            //lblRangeMax
            lblRangeMax = new Label()
            {
                Text = vm.RangeMax,
                WidthRequest = 60,
                MarginLeft = 5,
                MarginRight = 5
            };
            dispose.Add(lblRangeMax);
            //lblRangeCoupling
            lblRangeCoupling = new Label()
            {
                WidthRequest = 60,
                MarginLeft = 5,
                MarginRight = 5
            };
            dispose.Add(lblRangeCoupling);
            dispose.Add(lblRangeCoupling.Localize(vm.Coupling));
            //lblProbeName
            lblProbeName = new Label()
            {
                Hexpand = true,
                Text = vm.ProbeName,
                WidthRequest = 120,
                MarginLeft = 5,
                MarginRight = 5
            };
            dispose.Add(lblProbeName);

            Attach(btnEnable, 0, 0, 1, 1);
            Attach(probeArrangementView, 1, 0, 1, 1);
            Attach(lblRangeMin, 2, 0, 1, 1);
            Attach(lblRangeMax, 3, 0, 1, 1);
            Attach(lblRangeCoupling, 4, 0, 1, 1);
            Attach(lblProbeName, 5, 0, 1, 1);
            // Runs last, because it needs all labels to exist and btnEnable to be in place. It
            // applies the initial view model state.
            SetIsRowEnabled();
        }

        private void BtnEnable_Clicked(object sender, EventArgs e)
        {
            // The toggle state is not flipped here. If the command changes vm.IsEnabled, the
            // binding calls SetIsRowEnabled, which sets Toggled.
            vm.EnabledCommand.Execute(null);
        }
       
        private void SetIsRowEnabled()
        {
            // Both labels are detached first so at most one set is in column 2; only a label that
            // is in the grid is removed.
            if (lblSettingOffValue.Parent == this) Remove(lblSettingOffValue);
            if (lblSettingOnValue.Parent == this) Remove(lblSettingOnValue);
            //add the 'settings on' label if the 'on' state is to be shown
            if (vm.IsOnVisible)
            {
                // The labels share column 2 with lblRangeMin. For example, with IsOnVisible false
                // and IsEnabled false, only the Off label is attached there.
                Attach(lblSettingOnValue, 2, 0, 1, 1);
                lblSettingOnValue.ShowAll();
            }
            //add the 'settings off' label if the channel is disabled
            if (!vm.IsEnabled)
            {
                Attach(lblSettingOffValue, 2, 0, 1, 1);
                lblSettingOffValue.ShowAll();
            }
            //min, max and probe name are hidden
            //when no preset is shown; a channel that is on shows its coupling.
            //Hidden by opacity, so each keeps its column's width and the dialog's ShowAll leaves them so
            lblRangeMin.Opacity = vm.IsPresetVisible ? 1 : 0;
            lblRangeMax.Opacity = vm.IsPresetVisible ? 1 : 0;
            lblRangeCoupling.Opacity = vm.IsEnabled ? 1 : 0;
            lblProbeName.Opacity = vm.IsPresetVisible ? 1 : 0;
            // Sets the toggle last, so it always matches vm.IsEnabled, including after a click
            // whose command left IsEnabled unchanged.
            btnEnable.Toggled = vm.IsEnabled;
        }
        
        private void Cleanup()
        {
            btnEnable.Clicked -= BtnEnable_Clicked;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the labels, the bindings and the click handler removal before GTK disposes
            // the grid.
            if (disposing) dispose.Dispose();
            base.Dispose(disposing);
        }
    }
}
