/*
 * Shows the channel zero-offset controls: a localized title with a context help button across the
 * top row and, beneath it, Zero and Reset buttons side by side. The buttons feed clicks to the
 * view model's Zero and Reset observers. The whole grid is shown or hidden as the view model's
 * IsVisible changes. Widgets, the theme provider and the bindings are collected in one
 * CompositeDisposable that Dispose releases.
 */
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Collections.Generic;

namespace GarraRio.GTK.ChannelOptions
{
    public class ChannelZeroOffsetView : Grid
    {
        readonly ChannelZeroOffsetViewModel _vm;

        // Main Widgets
        private FixedSizedTextBox _label;
        private FixedButton _zeroButton;
        private FixedButton _resetButton;

        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public ChannelZeroOffsetView(ChannelZeroOffsetViewModel vm)
        {
            _vm = vm;
            // Init creates the widgets that AttachVM binds to, so it runs first; Invalidate
            // follows once every binding exists.
            Init();
            AttachVM();
            _vm.Invalidate();
        }

        private void Init()
        {
            this.Hexpand = true;
            this.Vexpand = false;
            this.Halign = Align.Fill;
            this.Valign = Align.Start;
            // Homogeneous columns give the two buttons equal width. At the requested 190 pixels
            // each column gets 95, and the 2-pixel inner margin on each button leaves a 4-pixel
            // gap between them.
            this.ColumnHomogeneous = true;
            this.WidthRequest = 190;

            _label = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Center,
                Vexpand = false,
                MaxWidth = 160,
                MinFontSize = FontSizeVariables.MediumFontSize,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = Pango.EllipsizeMode.None,
                CropText = true
            }.Call(_disposable.Add);

            var contextHelpButton = new ContextHelpButton(_vm.ZeroOffsetToolTipId, "IconsImages.General_InfoButton_alpha_40x40")
                .Call(_disposable.Add)
                .Call(x => x.UpdateMessageLabel(_vm.ZeroOffsetToolTipId));

            var clusterBox = new HBox()
                .Apply(_disposable.Add)
                .Call(x => x.PackStart(_label, false, false, 0))
                .Call(x => x.PackStart(contextHelpButton, false, false, 8));

            _zeroButton = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginRight = 2,
                MarginTop = 5
            }.Call(_disposable.Add);

            _resetButton = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginLeft = 2,
                MarginTop = 5
            }.Call(_disposable.Add);

            // Attach takes column, row, column span and row span. The title box spans both columns
            // of row 0, and the buttons take column 0 and column 1 of row 1.
            this.Attach(clusterBox, 0, 0, 2, 1);
            this.Attach(_zeroButton, 0, 1, 1, 1);
            this.Attach(_resetButton, 1, 1, 1, 1);

            ApplyTheme();
        }

        private void ApplyTheme()
        {
            var substitutions = new VariableSubstitutionEngine();
            substitutions.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            var themeCss = new ThemeCssProvider(Css, substitutions);
            themeCss.ThemeWidget(_label, new[] { "title_label_colour" }, false);
            _disposable.Add(themeCss);
        }

        /// <summary>
        /// The title label takes the main window foreground colour and the medium font size named
        /// by these placeholders.
        /// </summary>
        private static string Css => @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}
";

        private void AttachVM()
        {
            _disposable.Add(_label.Localize(() => _label.ContentText, "Toolbars.ZeroChannelOffsetsLabel"));

            // Each button gets its localized text and is wired to its view model observer. Both
            // registrations go into _disposable so they end with the view.
            _disposable.Add(_zeroButton.Localize("Channel.Zero"));
            _disposable.Add(_zeroButton.AttachObserver(_vm.Zero));
            _disposable.Add(_resetButton.Localize("Channel.Reset"));
            _disposable.Add(_resetButton.AttachObserver(_vm.Reset));

            // Keeps the grid's visibility in step with IsVisible. Because ToggleVisibility sets
            // Visible on the grid itself, the title and both buttons are hidden together.
            _disposable.Add(_vm.AttachMethodUp(() => _vm.IsVisible, ToggleVisibility));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _disposable?.Dispose();
            base.Dispose(disposing);
        }

        private void ToggleVisibility(bool visible)
        {
            this.Visible = visible;
        }
    }
}
