/*
 * Wraps a calculator-style entry for the hours value in an EventBox so a primary-button release
 * anywhere on it opens the calculator popup. The entry is bound to the view model's Hours value
 * and HoursRange. The theme decorator runs after component setup because it styles the entry
 * created there. Disposal releases the entry and the theme provider, and unhooks the click handler
 * through a Disposable.Create callback.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRioViews;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    public class HoursView : EventBox
    {
        readonly HoursViewModel _mViewModel;
        readonly CompositeDisposable _mDisposable;
        CalculatorEntry<HoursViewModel> _hoursEntryBox;
        
        public HoursView(HoursViewModel viewModel)
        {
            _mViewModel = viewModel;
            _mDisposable = new CompositeDisposable();
            _InitializeComponents();
            _InitializeThemeDecorator();
        }

        void _InitializeComponents()
        {
            // The lambdas select the bound value and its allowed range on the view model.
            _hoursEntryBox = new CalculatorEntry<HoursViewModel>(_mViewModel, vm => vm.Hours, vm => vm.HoursRange);

            _mDisposable.Add(_hoursEntryBox);
            Child = _hoursEntryBox;

            ButtonReleaseEvent += _HoursView_ButtonReleaseEvent;
            // Runs _CleanUp when _mDisposable is disposed, so the handler is removed along with
            // the other resources.
            _mDisposable.Add(System.Reactive.Disposables.Disposable.Create(_CleanUp));
        }

        void _HoursView_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button in GDK; any other button is ignored.
            if (args.Event.Button != 1)
            {
                return;
            }
            _hoursEntryBox.ShowPopup();
        }

        void _InitializeThemeDecorator()
        {
            var myThemeDecorator = new ThemeCssProvider(@"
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
");
            // Applies both classes to the one entry: the border box and the text styling.
            myThemeDecorator.ThemeWidget(_hoursEntryBox, new[] { "bordered_box", "entry_normal_text" });

            _mDisposable.Add(myThemeDecorator);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _mDisposable.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unhooks the handler added in _InitializeComponents.
        /// </summary>
        void _CleanUp()
        {
            ButtonReleaseEvent -= _HoursView_ButtonReleaseEvent;
        }
    }
}
