/*
 * Builds a vertical panel with a localized caption above a horizontal row of options bound to the
 * view model's current data-hold choice and its list of choices. The constructor runs BuildUi,
 * then BindCommands, then asks the view model to invalidate, so the widgets and bindings exist
 * before the view model pushes its values. The option row, the theme provider and every binding go
 * into one composite, which Dispose releases.
 */
#nullable enable

using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Persistence;
using GLib;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Persistence
{
    public class PersistenceDataHoldView : VBox
    {
        private readonly PersistenceDataHoldViewModel _viewModel;
        private Label _label;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public PersistenceDataHoldView(PersistenceDataHoldViewModel vm) : base(false, 0)
        {
            _viewModel = vm;

            // BindCommands reads _label, so BuildUi must run first; otherwise the label field
            // would still be null when the bindings are made.
            BuildUi();
            BindCommands();
            _viewModel.Invalidate();

        }

        private void BuildUi()
        {
            Halign = Align.Fill;
            MarginTop = 15;
            _label = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
            };

            var choices = new MultiStateListRow<PersistenceDataHoldViewModel>(_viewModel,
                vm => vm.CurrentDataHold,
                vm => vm.Choices,
                "Persistence.DataHoldOptions.{0}",
                null,
                MultiStateListOrientation.Horizontal,
                null,
                true,
                2,
                -1,
                20,
                true,
                true,
                0)
            {
                Halign = Align.Fill
            };
            // Registering the row in the composite ties its lifetime to this panel.
            _compositeDisposable.Add(choices);

            PackStart(_label, false, false, 0);
            PackStart(choices, false, false, 0);
            
            var themedCssProvider = new ThemedCssProvider();
            _compositeDisposable.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(_label);
        }

        private void BindCommands()
        {
            _compositeDisposable.Add(_label.Localize("Persistence.DataHoldOptions.Label", false));
            
            // The panel's visibility follows IsAvailable; one binding is registered through the
            // label and another through the panel itself.
            _compositeDisposable.Add(_label.AttachPropertyUp(_viewModel,
                () => this.Visible, ()=> _viewModel.IsAvailable));
            _compositeDisposable.Add(this.AttachPropertyUp(_viewModel,
                () => Visible, ()=> _viewModel.IsAvailable));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the bindings, the option row and the theme provider before the base
                // widget is disposed.
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
