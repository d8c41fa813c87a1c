/*
 * Hosts a calculator entry bound to the view model's battery capacity and its allowed range, with
 * its popup placed below, inside a GTK event box. A primary-button release anywhere on the box
 * opens that popup. The entry, the CSS theme provider and the handler removal all go into one
 * CompositeDisposable, so a single disposing call releases them together.
 */
using Gtk;
using System.Reactive.Disposables;
using GarraRioViews;
using GarraRio.GTK.Controls;

namespace Velbebex.ViewModels.VehicleDetails
{
    public class BatteryCapacityView : EventBox
    {
        private readonly BatteryCapacityViewModel _viewModel;
        private readonly CompositeDisposable _disposables;
        private CalculatorEntry<BatteryCapacityViewModel> _calculatorEntry;

        public BatteryCapacityView(BatteryCapacityViewModel viewModel)
        {
            _viewModel = viewModel;
            _disposables = new CompositeDisposable();

            InitializeControls();
            // Must follow InitializeControls, because the theme is applied to _calculatorEntry,
            // which is null until then.
            ApplyTheme();
        }

        private void InitializeControls()
        {
            _calculatorEntry = new CalculatorEntry<BatteryCapacityViewModel>(
                _viewModel,
                vm => vm.BatteryCapacity,
                vm => vm.BatteryCapacityRange,
                Gtk.PositionType.Bottom);

            _disposables.Add(_calculatorEntry);

            Child = _calculatorEntry;
            ButtonReleaseEvent += OnButtonReleased;
            
            // Wrapping the unsubscription as a disposable ties removing the handler to the same
            // Dispose call that releases the entry.
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(UnsubscribeEvents));
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button, so other buttons do not open the popup.
            if (args.Event.Button == 1)
            {
                _calculatorEntry.ShowPopup();
            }
        }

        private void ApplyTheme()
        {
            const string style = @"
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
            var controlTheme = new ThemeCssProvider(style, null);

            // These class names match the two selectors in the style string above.
            controlTheme.ThemeWidget(_calculatorEntry, new[] { "bordered_box", "entry_normal_text" }, false);

            _disposables.Add(controlTheme);
        }

        protected override void Dispose(bool disposing)
        {
            // The disposables are released only when disposing is true, not on the finalizer path.
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void UnsubscribeEvents()
        {
            ButtonReleaseEvent -= OnButtonReleased;
        }
    }
}
