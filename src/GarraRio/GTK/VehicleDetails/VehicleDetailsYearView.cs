/*
 * Presents a vehicle year as a themed calculator entry bound to the view model's Year value and
 * Range, and opens the calculator popup when the primary mouse button is released over it. The
 * entry is wrapped in an event box that receives the click. Each created object, the click
 * subscription and the CSS themer are collected in one CompositeDisposable, which Dispose
 * releases.
 */
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.VehicleDetails.Properties;
using GarraRio.GTK.Controls;
using GarraRioViews;
using System.Reactive.Disposables;
using Velbebex.Services.Engineering.NumberFormat;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Year field shown as a calculator entry whose value and allowed range come from the view
    /// model; the year is typed and shown in digits (no slider with its prefixed range ends).
    /// </summary>
    public class VehicleDetailsYearView : Grid
    {
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly VehicleDetailsYearViewModel viewModel;
        private readonly CompositeDisposable disposables;

        private CalculatorEntry<VehicleDetailsYearViewModel> calculator;

        public VehicleDetailsYearView(VehicleDetailsYearViewModel viewModel)
        {
            this.viewModel = viewModel;
            disposables = new CompositeDisposable();

            // The calculator must exist before BindTheme runs, because BindTheme applies the CSS
            // classes to it.
            CreateContent();
            BindTheme();
            this.viewModel.Invalidate();
        }

        private void CreateContent()
        {
            // One whole-number format, built from a localized resource string, is passed as both
            // format arguments of the calculator entry.
            var digits = new NumberFormatWholeNumber(localizer.GetString("CommonTerms.--.--"));
            calculator = new(viewModel, (vm) => vm.Year, (vm) => vm.Range, digits, digits, Gtk.PositionType.Bottom, hideSlider: true)
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Margin = 0
            };
            disposables.Add(calculator);

            EventBox eventBox = new()
            {
                Child = calculator,
                Halign = Align.Fill,
                Valign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
                HeightRequest = 22,
                Margin = 0
            };

            // The unsubscription is registered as a disposable, so disposing the view detaches
            // this handler from the event box.
            eventBox.ButtonReleaseEvent += OnButtonReleaseEvent;
            disposables.Add(Disposable.Create(() => eventBox.ButtonReleaseEvent -= OnButtonReleaseEvent));

            Attach(eventBox, 0, 0, 1, 1);
        }

        private void OnButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button, and releases of any other button are ignored.
            if (args.Event.Button == 1)
            {
                calculator.ShowPopup();
            }
        }

        private void BindTheme()
        {
            var css = @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$normalCornerRadius}};
  background-color: {{DialogBackgroundColor}};
}

.entry_normal_text {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 1px;
}
.entry_normal_text:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}
";

            ThemeCssProvider themer = new(css);
            // Both CSS classes are applied to the calculator itself, not to the event box or to
            // this grid.
            themer.ThemeWidget(calculator, new[] { "bordered_box", "entry_normal_text" });

            disposables.Add(themer);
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
