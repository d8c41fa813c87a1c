/*
 * Shows a boolean option as two buttons in a ButtonPanel. One issues the view model's SetTrue
 * command and reflects IsTrue; the other issues SetFalse and reflects IsFalse, and each is
 * labelled by a localization key. The panel goes into a grid that is mounted, through the base
 * class Add, into the option's child container, and it is disposed with the view.
 */
using Velbebex.MVVM.ExceptionManager;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.Services.Localization;
using Gtk;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using Velbebex.Interfaces.IoC;
using Velbebex.Helpers.IoC;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class BoolAdvancedOptionView : AdvancedOptionViewBase
    {
        private readonly BoolAdvancedOptionViewModel viewModel;
        private ButtonPanel<BoolAdvancedOptionViewModel> modeGroup;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public BoolAdvancedOptionView(BoolAdvancedOptionViewModel vm) : base(vm) 
        {
            viewModel = vm;
            InitializeComponents();
        }

        public void InitializeComponents()
        {
            var main = new Grid
            {
                ColumnHomogeneous = true,
            };

            var t = new Box(Orientation.Horizontal, 0);

            this.modeGroup = new ButtonPanel<BoolAdvancedOptionViewModel> (viewModel)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                MarginTop = 5,
                ColumnHomogeneous = true,
            };

            this.subscriptions.Add(this.modeGroup);

            // The two calls differ in the command, the state selector, the label key and which of
            // the two flags after the index is set; each returned button also gets a height of 22.
            modeGroup.CreateButton(viewModel.SetTrue, vm => vm.IsTrue, "SerialDecoding.SerialDecodingTrue", -1, true, false, -1, -1, false, true)
                .HeightRequest = 22;
            modeGroup.CreateButton(viewModel.SetFalse, vm => vm.IsFalse, "SerialDecoding.SerialDecodingFalse", -1, false, true, -1, -1, false, true)
                .HeightRequest = 22;

            // The empty box spans three homogeneous columns and the panel overlaps the first two,
            // giving the panel two thirds of the width.
            main.Attach(t, 0, 0, 3, 1);
            main.Attach(this.modeGroup, 0, 0, 2, 1);

            Add(main);

            this.ShowAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the button panel registered above before the base releases its title
                // widgets.
                this.subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
