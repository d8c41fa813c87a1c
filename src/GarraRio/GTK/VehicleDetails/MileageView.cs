/*
 * Lays out a mileage calculator entry and a unit selector in a three-column homogeneous grid. The
 * entry sits in an EventBox spanning two columns, and the unit drop-down takes the third. A
 * primary-button release on the event box opens the calculator popup. The entry is bound to
 * Mileage and MileageRange, and the drop-down to Units and UnitsChoices. The theme is applied
 * after the components exist, and disposal releases the entry, theme provider and click-handler
 * subscription.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRioViews;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    public class MileageView : Grid
    {
        readonly MileageViewModel _mViewModel;
        readonly CompositeDisposable _mDisposable;
        CalculatorEntry<MileageViewModel> _mileageEntryBox;
        
        public MileageView(MileageViewModel viewModel)
        {
            _mViewModel = viewModel;
            _mDisposable = new CompositeDisposable();
            _InitializeComponents();
            _InitializeThemeDecorator();
        }

        void _InitializeComponents()
        {
            // With three equal columns, the two-column entry gets two thirds of the width.
            ColumnHomogeneous = true;

            // The lambdas select the bound value and its allowed range on the view model.
            _mileageEntryBox = new CalculatorEntry<MileageViewModel>(_mViewModel, vm => vm.Mileage, vm => vm.MileageRange);
            _mDisposable.Add(_mileageEntryBox);
            var myEventBox = new EventBox
            {
                Child = _mileageEntryBox,
                MarginRight = 5
            };

            myEventBox.ButtonReleaseEvent += _MileageView_ButtonReleaseEvent;
            // Unhooking is wrapped as a disposable so disposing _mDisposable removes the handler
            // from the event box.
            _mDisposable.Add(System.Reactive.Disposables.Disposable.Create(() => myEventBox.ButtonReleaseEvent -= _MileageView_ButtonReleaseEvent));

            // The format key builds a localization key per unit choice.
            var myMileageUnitsMultiStateDropDown = new MultiStateListRow<MileageViewModel>(_mViewModel, vm => vm.Units, vm => vm.UnitsChoices, "VehicleDetails.MileageUnit.{0}");

            Attach(myEventBox, 0, 0, 2, 1);
            Attach(myMileageUnitsMultiStateDropDown, 2, 0, 1, 1);
        }

        void _MileageView_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Only the primary mouse button, button 1 in GDK, opens the popup.
            if (args.Event.Button != 1)
            {
                return;
            }
            _mileageEntryBox.ShowPopup();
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
            // Must run after _InitializeComponents, since it styles _mileageEntryBox.
            myThemeDecorator.ThemeWidget(_mileageEntryBox, new[] { "bordered_box", "entry_normal_text" });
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
    }
}
