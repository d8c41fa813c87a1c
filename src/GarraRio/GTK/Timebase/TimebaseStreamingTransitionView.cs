/*
 * Shows a streaming-transition value with a header, a context help button, and a plus/minus group
 * wired to the view model's Decrease and Increase members. SetupChildViews builds a vertical panel
 * of two rows and themes both labels from a CSS template. The constructor then binds the header to
 * a resource key and the value label to SelectedValue, and calls Invalidate last. Every disposable
 * created is collected in _disposables and released when the view is disposed with disposing set.
 */
using Gtk;
using GarraRioViews;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Velbebex.ViewModels.Timebase;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Converters;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Timebase
{
    public class TimebaseStreamingTransitionView : Gtk.Box
    {
        private readonly TimebaseStreamingTransitionViewModel _viewModel;
        private Label _headerLabel;
        private Label _valueLabel;
        private ContextHelpButton _sampleModeHelpButton;
        private UpDownGroup _upDownButtons;
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public TimebaseStreamingTransitionView(TimebaseStreamingTransitionViewModel vm): base(Orientation.Horizontal, 0)
        {
            _viewModel = vm;
            SetupChildViews();
            InitialiseBindings();
            // Invalidate runs only after the labels and their bindings exist.
            _viewModel.Invalidate();
        }

        private void SetupChildViews()
        {
            _headerLabel = new Label();
            _valueLabel = new Label();

            _sampleModeHelpButton = new ContextHelpButton(_viewModel.SampleModeToolTipId, "IconsImages.General_InfoButton_alpha_40x40", "");
            _disposables.Add(_sampleModeHelpButton);

            // The top row holds the header and the help button, with the help button packed with 8
            // pixels of padding.
            var topBox = new HBox() { MarginBottom = 5 };
            topBox.PackStart(_headerLabel, false, false, 0);
            topBox.PackStart(_sampleModeHelpButton, false, false, 8);
            topBox.PackStart(new HBox(), false, false, 0); // Align to left

            var valueContainer = new EventBox
            {
                Child = _valueLabel,
                Margin = 0,
                Hexpand = true,
                Halign = Align.Center
            };

            // The value label, wrapped in an EventBox, is passed to the group together with
            // Decrease and Increase. The group is sized at 126 by 22 pixels.
            _upDownButtons = new PlusMinusGroup(valueContainer, _viewModel.Decrease, _viewModel.Increase, 20, 11, false, true)
            {
                Halign = Align.Start,
                HeightRequest = 22,
                WidthRequest = 126
            };

            var bottomBox = new HBox();
            bottomBox.PackStart(_upDownButtons, false, false, 0);
            // This empty box expands and fills, so it takes the spare width and keeps the
            // 126-pixel group at the left.
            bottomBox.PackStart(new HBox(), true, true, 0);


            var panel = new VBox();
            panel.PackStart(topBox, false, false, 0);
            // The bottom row may receive extra vertical space but is not stretched to fill it. The
            // top row keeps its natural height.
            panel.PackStart(bottomBox, true, false, 0);


            PackStart(panel, false, false, 0);
            
            SetupThemeBindings();
        }
        private void SetupThemeBindings()
        {
            var replacmentMapper = new VariableSubstitutionEngine();

            // The disabled variable has two entries: insensitive tied to GTK 3.18, and disabled
            // with no version. GTK names this CSS state :insensitive before 3.20 and :disabled
            // from 3.20 on.
            replacmentMapper.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled"),
                });
            var themeProvider = new ThemeCssProvider(dynamicCssTemplate, replacmentMapper);
            // The two labels get separate class names, so only the value label picks up the greyed
            // colour rule for its disabled state.
            themeProvider.ThemeWidget(_headerLabel, new List<string> { "title_label_colour" });
            themeProvider.ThemeWidget(_valueLabel, new List<string> { "content_label_colour" });

            _disposables.Add(themeProvider);
        }
        /// <summary>
        /// This is expression-bodied, so the string is rebuilt on each read. The {{$disabled}}
        /// placeholder in the last selector is the variable defined above. The colour placeholders
        /// have no $ prefix.
        /// </summary>
        private static string dynamicCssTemplate => "\r\n" +
        ".title_label_colour {\r\n" +
        "  color: {{MainWindowForegroundColor}};\r\n" +
        "  font-size: {{$mediumFont}};\r\n" +
        "}\r\n\r\n" +
        ".content_label_colour {\r\n" +
        "  color: {{MainWindowForegroundColor}};\r\n" +
        "  font-size: {{$mediumFont}};\r\n" +
        "}\r\n\r\n" +
        ".content_label_colour:{{$disabled}} {\r\n" +
        "  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n" +
        "}\r\n";

        private void InitialiseBindings()
        {
            _disposables.Add(_headerLabel.Localize("CommonTerms.StreamingTransition"));

            // Unlike the header, this label's text follows SelectedValue and is formatted by
            // EngineeringNumberConverter instead of coming from a fixed key.
            _disposables.Add(_valueLabel.Localize(() => _valueLabel.Text, _viewModel, new Expression<Func<object>>[] { () => _viewModel.SelectedValue }, GtkConverters.EngineeringNumberConverter));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the help button, the theme provider and both bindings. base.Dispose
                // runs either way.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
