/*
 * Shows a captioned row of line-drawing choices bound to the view model's current line and its
 * list of choices, with a context help button beside the caption. The caption and help button
 * share a horizontal box on row 0, and the choice row sits on row 1; both span the grid's three
 * homogeneous columns. The constructor runs BuildUi, then BindCommands, then Invalidate on the
 * view model. The help button, the choice row, the theme provider and the bindings are all
 * released through one composite on Dispose.
 */
#nullable enable

using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Persistence;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls;
using Gdk;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Window = Gtk.Window;

namespace GarraRio.GTK.Persistence
{
    public class PersistenceLineDrawingView : Grid
    {
        private readonly PersistenceLineDrawingViewModel _viewModel;
        private Label _label;
        private MultiStateListRow<PersistenceLineDrawingViewModel> _choices;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public PersistenceLineDrawingView(PersistenceLineDrawingViewModel vm)
        {
            _viewModel = vm;

            BuildUi();
            BindCommands();
            _viewModel.Invalidate();

        }

        private void BuildUi()
        {
            Halign = Align.Fill;
            Valign = Align.Start;
            Hexpand = true;
            // Three equal columns; each row is attached spanning all three, so both rows get the
            // full width.
            ColumnHomogeneous = true;
            MarginTop = 15;
            _label = new Label
            {
                Halign = Align.Start,
                Valign = Align.Start,
                HeightRequest = 15,
            };

            // The first argument is the help text key and the second is the icon resource key; the
            // third argument is passed empty.
            var contextHelpButton = new ContextHelpButton("ContextHelp.PersistenceLineDrawingInfo", "IconsImages.General_InfoButton_alpha_40x40", "");

            // The help button is owned by the composite, unlike the HBox that contains it.
            _compositeDisposable.Add(contextHelpButton);


            var container = new HBox();
            // The label comes first and the help button follows it with 8 pixels of padding.
            container.PackStart(_label, false, false, 0);
            container.PackStart(contextHelpButton, false, false, 8);
            _choices = new MultiStateListRow<PersistenceLineDrawingViewModel>(_viewModel,
                vm => vm.CurrentLine,
                vm => vm.Choices,
                "Persistence.LineDrawings.{0}",
                null,
                MultiStateListOrientation.Horizontal,
                null,
                true,
                3,
                -1,
                22,
                true,
                true,
                0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                MarginTop = 5
            };
            _compositeDisposable.Add(_choices);

            // Both rows start at column 0 and span three columns, matching the homogeneous column
            // count.
            Attach(container, 0, 0, 3, 1);
            Attach(_choices, 0, 1, 3, 1);
 
            var themedCssProvider = new ThemedCssProvider();
            _compositeDisposable.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(_label);
        }
      
        private void BindCommands()
        {
            // Caption text comes from the localization key, and the binding is kept so it can be
            // released.
            _compositeDisposable.Add(_label.Localize("Persistence.LineDrawingLabel", false));
            _compositeDisposable.Add(this.AttachPropertyUp(_viewModel,
                () => this.Visible, 
                () => _viewModel.IsAvailable));


        }

        protected override void Dispose(bool disposing)
        {
            // The composite is released only when disposing is true, not from the finalizer.
            if (disposing)
                _compositeDisposable.Dispose();
            // Runs in every case, so GTK's own cleanup happens even when the composite is skipped.
            base.Dispose(disposing);
        }
    }
}
