using System.Collections.Generic;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Rulers.Vertical;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;
using Pango;
using Task = System.Threading.Tasks.Task;

namespace GarraRio.GTK.Rulers.Vertical
{
    /// <summary>
    /// One row per channel: a name label coloured with the channel colour, followed by a ruler-mode
    /// selector.
    /// </summary>
    public class VerticalRulerItemView : Gtk.Grid
    {
        /// <summary>
        /// The synchronizer
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        /// <summary>
        /// The view model
        /// </summary>
        private readonly VerticalRulerItemViewModel viewModel;

        /// <summary>
        /// The channel label
        /// </summary>
        private FixedSizedTextBox channelLabel;

        /// <summary>
        /// The multi state list channel ruler state
        /// </summary>
        private MultiStateListRow<VerticalRulerItemViewModel> channelLabelRulerState;

        /// <summary>
        /// The theme provider
        /// </summary>
        private ThemeCssProvider themeProvider;

        /// <summary>
        /// The subscriptions
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="VerticalRulerItemView" /> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public VerticalRulerItemView(VerticalRulerItemViewModel vm)
        {
            viewModel = vm;
            SetLayout();
            SetBindings();
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        private void SetLayout()
        {
            ColumnHomogeneous = true;
            Hexpand = true;
            Vexpand = true;
            Halign = Gtk.Align.Fill;
            Valign = Gtk.Align.Fill;
            MarginTop = 5;

            channelLabel = new FixedSizedTextBox
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Gtk.Align.Center,
                Halign = Gtk.Align.Start,
                MarginStart = 10,
                Xalign = 0.5f,
                Yalign = 0.5f,
                CropText = true,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = EllipsizeMode.Middle,
                ContentText = viewModel.Name,
                MaxWidth = 29
            };
            subscriptions.Add(channelLabel);

            channelLabelRulerState = new MultiStateListRow<VerticalRulerItemViewModel>(viewModel, 
                    p => p.Mode,
                    p => p.Choices,
                    "Rulers.RulerState_{0}")
            {
                RowHeight = 22,
                Sensitive = viewModel.Available
            };
            subscriptions.Add(channelLabelRulerState);

            var channelSpacingRow = new Gtk.Box(Gtk.Orientation.Horizontal, 0);

            // An empty box spanning all four columns fixes the row width; with ColumnHomogeneous
            // the label takes one quarter and the selector three.
            Attach(channelSpacingRow, 0, 0, 4, 1);
            Attach(channelLabel, 0, 0, 1, 1);
            Attach(channelLabelRulerState, 1, 0, 3, 1);

            SetTheming();
            ShowAll();
        }

        /// <summary>
        /// Sets the channel color.
        /// </summary>
        private void SetChannelColor()
        {
            var color = ColorExtensions.ToCssString(viewModel.Colour);
            // Doubled braces are interpolation escapes; each quadruple brace produces a {{...}}
            // placeholder for the theme engine to fill.
            var css = $@"
.cgv_channel_color,
.cgv_channel_color:hover {{
  color: {color};
}}
.cgv_channel_color:{{{{$disabled}}}} {{
  color: {{{{UpDownGroupContainerDisabledForegroundColor}}}};
}}
";
            var variables = new VariableSubstitutionEngine();
            // The variable mapping chooses the disabled-state selector name by GTK version, as the
            // inline notes say.
            variables.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"), // on GTK 3.18 or higher, use state 'insensitive' as it's more robust
                new VariableMapping(null, "disabled") // state 'disabled' will be used on any version
            });

            // The first call creates and owns the provider; colour changes after that only reload
            // CSS into the same provider.
            if (themeProvider == null)
            {
                themeProvider = new ThemeCssProvider(css, variables);
                subscriptions.Add(themeProvider);
            }
            else
            {
                themeProvider.LoadCss(css);
            }
        }

        /// <summary>
        /// Sets the theming.
        /// </summary>
        private void SetTheming()
        {
            // Must run before ThemeWidget, which uses the provider SetChannelColor creates.
            SetChannelColor();
            var classes = new[] { "cgv_channel_color" };
            themeProvider.ThemeWidget(channelLabel, classes);
        }

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        private void SetBindings()
        {
            // Colour changes can arrive off the GTK thread, so CSS reloads are marshalled to the
            // main thread.
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Colour, c => synchronizer.InvokeOnMainThread(SetChannelColor)));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Name, SetChannelText));
            // Keeps the selector's sensitivity in step with channel availability.
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Available, v => channelLabelRulerState.Sensitive = v));
        }

        /// <summary>
        /// Sets the channel text.
        /// </summary>
        /// <param name="text">The text.</param>
        private void SetChannelText(string text)
        {
            channelLabel.ContentText = text;
        }

        #region IDisposable Method Overrides
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
