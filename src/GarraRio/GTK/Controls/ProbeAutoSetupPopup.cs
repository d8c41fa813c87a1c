/*
 * Fixed 264 by 400 pixel popup with a themed border and background. It holds a ThemedSlider around
 * an empty event box that requests 600 pixels of height. The slider and the theme provider are
 * disposed with the popup.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;

namespace GarraRio.GTK.Controls
{
    using System.Reactive.Disposables;
    using GarraRioViews;

    public class ProbeAutoSetupPopup : EventBox
    {
        private CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// The double-braced colour and radius names remain in the text passed to ThemeCssProvider.
        /// </summary>
        private const string style = @"
@define-color chb_border {{ContextHelpPopupBorderColor}};
@define-color chb_background {{ContextHelpPopupBackgroundColor}};

.popup {
  background-color: @chb_background;
  border: 1px solid @chb_border;
  border-radius: {{$noneCornerRadius}};
  padding: 0px;
}
";

        public ProbeAutoSetupPopup() : base()
        {
            SetupWidget();
            ApplyStyle();
        }

        private void SetupWidget()
        {
            HeightRequest = 400;
            WidthRequest = 264;
            // The 1-pixel margin keeps the slider inside the popup's 1-pixel border.
            var themedSlider = new ThemedSlider(true, false, false)
                               {
                                   Halign = Align.Fill,
                                   Valign = Align.Fill,
                                   Hexpand = true,
                                   Vexpand = true,
                                   Margin = 1,
                               };

            disposables.Add(themedSlider);

            var slider = new EventBox
                         {
                             HeightRequest = 600,
                             Halign = Align.Fill,
                             Valign = Align.Fill,
                             Hexpand = true,
                             Vexpand = true,
                         };

            // The inner box requests 600 pixels, more than the popup's 400.
            themedSlider.Add(slider);

            Add(themedSlider);
        }

        private void ApplyStyle()
        {
            var theme = new ThemeCssProvider(style, null);
            theme.ThemeWidget(this, new[] { "popup" }, false);
            disposables.Add(theme);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
