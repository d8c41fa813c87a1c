/*
 * Builds a two-column card for editing common vehicle details. The left stack holds mileage, hours
 * and test-condition child views made by the view locator, and the right stack holds VIN and VRM
 * text entries, each paired with a fixed-width localized label. VIN and VRM sync both ways with
 * the view model: view-model changes write into the entries, and entry edits write back. Equality
 * guards on both sides stop a change from echoing between them. Vehicle-type changes come back on
 * the captured synchronization context and relocalize the three vessel-dependent labels. Every
 * widget and subscription made here goes into one CompositeDisposable, which is disposed in
 * Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRioViews;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.VehicleDetails;
using SystemThread = System.Threading;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// View for editing the common vehicle details.
    /// </summary>
    public class CommonDetailsView : Grid
    {
        readonly CommonDetailsViewModel _viewModel;
        /// <summary>
        /// Owns every widget, child view, theme provider and Localize subscription created by this
        /// view, so one Dispose call releases them all.
        /// </summary>
        readonly CompositeDisposable _mDisposable;
        readonly GarraRioViews.ThemeCssProvider _themeDecorator;
        readonly IViewLocator _viewLocator;
        /// <summary>
        /// Kept as fields because the Changed handlers and the update callbacks read and write
        /// their Buffer.Text.
        /// </summary>
        NoClickThroughEntry _mVinEntry;
        NoClickThroughEntry _mVrmEntry;
        /// <summary>
        /// The label fields are kept so _PropertyChanged_VehicleType can relocalize them when the
        /// vehicle type changes.
        /// </summary>
        FixedBox _mileageFixedBox;
        Label _mileageLabel;
        FixedBox _vehicleIdFixedBox;
        Label _vehicleIdLabel;
        FixedBox _vrmFixedBox;
        Label _vrmLabel;

        /// <summary>
        /// The "entry" class styles the VIN/VRM entries through _CreateVinEntry, and "card" styles
        /// this grid itself.
        /// </summary>
        const string conStyleSheet = @"
.entry {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 1px;
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$noneCornerRadius}};
  background-color: {{DialogBackgroundColor}};
}
.entry:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}
.card {
  border: 1px solid {{MainWindowBackgroundColor}};
  border-radius: {{$normalCornerRadius}};
  background-color: {{DialogBackgroundColor}};
  padding: 2.5px 5px;
}
";
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">Corresponding view model of this view</param>
        public CommonDetailsView(CommonDetailsViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

            _mDisposable = new CompositeDisposable();
            // Must exist before _InitializeComponents runs, because that method calls ThemeWidget
            // on it repeatedly.
            _themeDecorator = new GarraRioViews.ThemeCssProvider(conStyleSheet, null);
            _mDisposable.Add(_themeDecorator);

            // Components must be built first, because _AttachViewModel hooks the Changed events of
            // _mVinEntry and _mVrmEntry and would hit null fields otherwise.
            _InitializeComponents();
            _AttachViewModel();
        }

        void _InitializeComponents()
        {
            // Gives the left and right stacks equal column widths.
            ColumnHomogeneous = true;
            _themeDecorator.ThemeWidget(this, "card");

            var myLeftVboxGrid = new VBox()
            {
                Name = "CommonDetailsLeftStack",
                Halign = Align.Start,
                Valign = Align.Start
            };

            _mDisposable.Add(myLeftVboxGrid);

            // The view is chosen from the runtime type of the child view model. A failed `as` cast
            // gives null, which the stretch helper skips.
            var myMileageView = _viewLocator.CreateView(_viewModel.MileageVm.GetType(), _viewModel.MileageVm) as Widget;
            _ApplyCommonStrecthCharateristics(myMileageView);
            _mDisposable.Add(myMileageView);

            // For example, a Vessel picks "VehicleDetails.NauticalMileage" and any other type
            // picks "VehicleDetails.Mileage". _PropertyChanged_VehicleType repeats the same choice
            // later.
            string myMileageString = (_viewModel.VehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.NauticalMileage" : "VehicleDetails.Mileage";
            (FixedBox myMileageFixedBox, Label myMileageLabel) = _CreateLocalizedLabeledFixedBox(myMileageString);
            _mileageFixedBox = myMileageFixedBox;
            _mileageLabel = myMileageLabel;
            myLeftVboxGrid.PackStart(_CreateLabelContainer(_mileageFixedBox, myMileageView), false, false, 2);

            var myHoursView = _viewLocator.CreateView(_viewModel.HoursVm.GetType(), _viewModel.HoursVm) as Widget;
            _ApplyCommonStrecthCharateristics(myHoursView);
            _mDisposable.Add(myHoursView);

            // The hours label does not depend on vehicle type, so only its FixedBox is kept and
            // the inner label is discarded.
            FixedBox myHoursLabel = _CreateLocalizedFixedBox("VehicleDetails.Hours");
            myLeftVboxGrid.PackStart(_CreateLabelContainer(myHoursLabel, myHoursView), false, false, 2);

            var myTestConditions = _viewLocator.CreateView(_viewModel.TestConditionsVm.GetType(), _viewModel.TestConditionsVm) as TestConditionsAutoCompleteListBoxView;
            _ApplyCommonStrecthCharateristics(myTestConditions);
            _mDisposable.Add(myTestConditions);

            FixedBox myTestCondition = _CreateLocalizedFixedBox("VehicleDetails.TestConditions");
            myLeftVboxGrid.PackStart(_CreateLabelContainer(myTestCondition, myTestConditions), false, false, 2);

            var myRightVboxGrid = new VBox()
            {
                Name = "CommonDetailsRightStack",
                Halign = Align.End,
                Valign = Align.Start
            };
            _mDisposable.Add(myRightVboxGrid);

            // The same factory builds both the VIN and VRM entries, seeded with the view model's
            // current value.
            _mVinEntry = _CreateVinEntry(_viewModel.Vin);
            _ApplyCommonStrecthCharateristics(_mVinEntry);
            // A Vessel gets the hull-id key, and every other type gets the vehicle-id key.
            string myvehicleIdString = (_viewModel.VehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.HullId" : "VehicleDetails.VehicleID";
            (FixedBox myVehicleIdFixedBox, Label myVehicleIdLabel) = _CreateLocalizedLabeledFixedBox(myvehicleIdString);
            _vehicleIdFixedBox = myVehicleIdFixedBox;
            _vehicleIdLabel = myVehicleIdLabel;
            myRightVboxGrid.PackStart(_CreateLabelContainer(_vehicleIdFixedBox, _mVinEntry), false, false, 2);

            _mVrmEntry = _CreateVinEntry(_viewModel.Vrm);
            _ApplyCommonStrecthCharateristics(_mVrmEntry);
            // A Vessel gets the IMO key, and every other type gets the registration-mark key.
            string myVrmString = (_viewModel.VehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.Imo" : "VehicleDetails.VehicleRegistrationMark";
            (FixedBox myVrmFixedBox, Label myVrmLabel) = _CreateLocalizedLabeledFixedBox(myVrmString);
            _vrmFixedBox = myVrmFixedBox;
            _vrmLabel = myVrmLabel;
            myRightVboxGrid.PackStart(_CreateLabelContainer(_vrmFixedBox, _mVrmEntry), false, false, 2);

            // Left stack goes in column 0 and right stack in column 1 of a single row.
            Attach(myLeftVboxGrid, 0, 0, 1, 1);
            Attach(myRightVboxGrid, 1, 0, 1, 1);
        }

        void _AttachViewModel()
        {
            // View-model Vin changes reach the entry through _UpdateVin, and user edits reach the
            // view model through _textBoxVin_Changed.
            _mDisposable.Add(_viewModel.AttachMethodUp(viewmodel => viewmodel.Vin, _UpdateVin));
            _mVinEntry.Changed += _textBoxVin_Changed;

            _mDisposable.Add(_viewModel.AttachMethodUp(viewmodel => viewmodel.Vrm, _UpdateVrm));
            _mVrmEntry.Changed += _textBoxVrm_Changed;

            // SynchronizationContext.Current is read once, here, so the view must be built on the
            // UI thread. Rx's ObserveOn rejects a null context.
            _mDisposable.Add(_viewModel.VehicleTypeChanged
                                       .ObserveOn(SystemThread.SynchronizationContext.Current) // Subscribe needs to run on the main thread, notify can run on all threads
                                       .Subscribe(_PropertyChanged_VehicleType));
        }

        (FixedBox, Label) _CreateLocalizedLabeledFixedBox(string labelKey)
        {
            // Create Label
            var myLabel = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Yalign = 0f,
                Xalign = 0f,
                MarginTop = 5,
                Wrap = true
            };
            // The style class used here is not defined in conStyleSheet.
            _themeDecorator.ThemeWidget(myLabel, "velbebex_medium_font_size");
            // Localize returns a disposable subscription, which is kept in _mDisposable so it ends
            // with the view.
            _mDisposable.Add(myLabel.Localize(labelKey));

            // Create fixedbox
            var myFixedBox = new FixedBox(true, false)
            {
                Halign = Align.Start,
                Valign = Align.Fill,
                Vexpand = true,
                WidthRequest = 140
            };
            // Labels are placed inside a FixedBox with a requested width of 140 so label columns
            // line up across rows.
            _mDisposable.Add(myFixedBox);
            myFixedBox.Add(myLabel);

            return (myFixedBox, myLabel);
        }

        void _UpdateVin(string vin)
        {
            // Skips the write when the entry already shows this value, so a view-model update does
            // not rewrite the buffer and re-trigger Changed.
            if (_mVinEntry.Buffer.Text == vin)
            {
                return;
            }
            // A null view-model value is shown as empty text.
            _mVinEntry.Buffer.Text = vin ?? string.Empty;
        }

        void _textBoxVin_Changed(object sender, System.EventArgs e)
        {
            // When the entry text already equals the view model's Vin, as after _UpdateVin wrote
            // it, nothing is pushed back, which breaks the update loop.
            if ((sender == null) || (_mVinEntry.Buffer.Text == _viewModel.Vin))
            {
                return;
            }
            _viewModel.Vin = _mVinEntry.Buffer.Text;
        }

        /// <summary>
        /// Mirrors _UpdateVin for the VRM entry.
        /// </summary>
        void _UpdateVrm(string vrm) 
        { 
            if (_mVrmEntry.Buffer.Text == vrm)
            {
                return;
            }
            _mVrmEntry.Buffer.Text = vrm ?? string.Empty;
        }

        /// <summary>
        /// Mirrors _textBoxVin_Changed for VRM, with the same equality guard against echoing.
        /// </summary>
        void _textBoxVrm_Changed(object sender, System.EventArgs e)
        {
            if ((sender == null) || (_mVrmEntry.Buffer.Text == _viewModel.Vrm))
            {
                return;
            }
            _viewModel.Vrm = _mVrmEntry.Buffer.Text;
        }

        /// <summary>
        /// Despite its name, this also builds the VRM entry. It themes the entry with the "entry"
        /// class and registers it for disposal.
        /// </summary>
        NoClickThroughEntry _CreateVinEntry(string text)
        {
            var myVinEntry = new NoClickThroughEntry
            {
                Text = text,
                HasFrame = true
            };
            _themeDecorator.ThemeWidget(myVinEntry, "entry");
            _mDisposable.Add(myVinEntry);

            return myVinEntry;
        }

        /// <summary>
        /// Same construction as _CreateLocalizedLabeledFixedBox, but the label is not returned
        /// because its text never changes after creation.
        /// </summary>
        FixedBox _CreateLocalizedFixedBox(string key)
        {
            var myLabel = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Yalign = 0f,
                Xalign = 0f,
                MarginTop = 5,
                Wrap = true
            };
            _themeDecorator.ThemeWidget(myLabel, "velbebex_medium_font_size");
            _mDisposable.Add(myLabel.Localize(key));

            var myFixedBox = new FixedBox(true, false)
            {
                Halign = Align.Start,
                Valign = Align.Fill,
                Vexpand = true,
                WidthRequest = 140
            };

            _mDisposable.Add(myFixedBox);
            myFixedBox.Add(myLabel);

            return myFixedBox;
        }

        /// <summary>
        /// Puts the label box in column 0 and the editor in column 1. Every call here uses the
        /// default rowSpan of 1.
        /// </summary>
        Grid _CreateLabelContainer(FixedBox fixedBox, Widget entryWidget, int rowSpan = 1)
        {
            var myLabelGrid = new Grid();
            myLabelGrid.Attach(fixedBox, 0, 0, 1, 1);
            myLabelGrid.Attach(entryWidget, 1, 0, 1, rowSpan);
            return myLabelGrid;
        }

        /// <summary>
        /// Height scales with lineCount, e.g. 3 lines gives 66; every call here uses the default 1,
        /// giving 22. Width is fixed at 192.
        /// </summary>
        void _ApplyCommonStrecthCharateristics(Widget widget, int lineCount = 1)
        {
            if (widget == null)
            {
                return;
            }
            widget.HeightRequest = 22 * lineCount;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.End;
            widget.Vexpand = false;
            widget.Hexpand = false;
        }

        /// <summary>
        /// Identical to the Widget overload except it aligns to the start and has no lineCount.
        /// </summary>
        void _ApplyCommonStrecthCharateristics(AutoCompleteListBox autoCompleteListBox)
        {
            if (autoCompleteListBox == null)
            {
                return;
            }
            autoCompleteListBox.HeightRequest = 22;
            autoCompleteListBox.WidthRequest = 192;
            autoCompleteListBox.Valign = Align.Center;
            autoCompleteListBox.Halign = Align.Start;
            autoCompleteListBox.Vexpand = false;
            autoCompleteListBox.Hexpand = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases all widgets, child views and Localize subscriptions gathered during
                // construction.
                _mDisposable.Dispose();
                _mVinEntry.Changed -= _textBoxVin_Changed;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the same Vessel-or-other key choices as _InitializeComponents to the stored
        /// labels, adding each new Localize subscription to _mDisposable.
        /// </summary>
        void _PropertyChanged_VehicleType(Velbebex.Automotive.VehicleDetails.Models.VehicleType vehicleType)
        {
            string myMileageString = (vehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.NauticalMileage" : "VehicleDetails.Mileage";
            _mDisposable.Add(_mileageLabel.Localize(myMileageString));

            string myvehicleIdString = (vehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.HullId" : "VehicleDetails.VehicleID";
            _mDisposable.Add(_vehicleIdLabel.Localize(myvehicleIdString));

            string myVrmString = (vehicleType == Velbebex.Automotive.VehicleDetails.Models.VehicleType.Vessel) ? "VehicleDetails.Imo" : "VehicleDetails.VehicleRegistrationMark";
            _mDisposable.Add(_vrmLabel.Localize(myVrmString));
        }
    }
}
