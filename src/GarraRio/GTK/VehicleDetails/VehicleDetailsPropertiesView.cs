/*
 * Builds a two-column GTK form for a vehicle's details and keeps it in step with a
 * VehicleDetailsPropertiesViewModel. The constructor first lays out an inner grid of localized
 * headers, text entries and widgets created by the view locator. It then wires two-way bindings,
 * and finally applies CSS and shows everything. Each step relies on widgets made by the step
 * before it. Each entry pushes its text into the view model on change, and each bound property
 * pushes back through a setter that writes only differing text, so edits do not loop. When the
 * view model swaps an autocomplete sub-view-model, the matching widget is torn down and rebuilt in
 * the same cell, and subscriptions and owned widgets all collect in one CompositeDisposable
 * released in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Controls;
using GarraRio.GTK.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Derives from Grid only to host the inner _grid at cell (0,0); all form content is attached
    /// to _grid.
    /// </summary>
    public class VehicleDetailsPropertiesView: Grid
    {
        #region Events Fields

        /// <summary>
        /// Created by CreateButtonRow during layout and bound to ClearSelection in Attach, so
        /// layout must run before Attach.
        /// </summary>
        private FixedButton _clear;
        private readonly VehicleDetailsPropertiesViewModel _viewModel;
        #endregion
        #region Private Fields

        /// <summary>
        /// Columns 0 and 3 hold headers and columns 1 and 4 their values. Row 0 holds recent
        /// vehicles and the clear button, rows 2 to 12 the fields, and rows 13 to 18 the optional
        /// channel labels and notes.
        /// </summary>
        private Grid _grid;
        /// <summary>
        /// Scrolling host for the channel labels list; it exists only when
        /// ChannelLabelsAndNotesVisible, and its height tracks the channel count.
        /// </summary>
        private ThemedSlider _labelSlider;
        /// <summary>
        /// Null unless the notes section was built, which is why Dispose checks it and LoadTheme
        /// themes it only under the same flag.
        /// </summary>
        private TextView _notes;
        private ThemeCssProvider _theme;
        private ThemedSlider _vicNotesSlider;
        /// <summary>
        /// Collects property subscriptions, localizations, handler removals and owned widgets;
        /// disposed first in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        private Entry _vehicleId;
        private Entry _engineCode;
        private Entry _generation;
        private Entry _ecuModelEntry;
        /// <summary>
        /// Autocomplete widgets passed by ref to AttachAutoComplete, so each field always points at
        /// the widget currently in the grid after a rebuild.
        /// </summary>
        private ConfigurationAutoCompleteListBoxView _configurationVmView;
        private CylindersAutoCompleteListBoxView _cylindersVmView;
        private EcuMakeAutoCompleteListBoxView _ecuMakeVmView;
        private ModelsAutoCompleteListBoxView _modelsListVmView;
        private MakesAutoCompleteListBoxView _makeListVmView;
        private TestConditionsAutoCompleteListBoxView _testConditionVmView;
        /// <summary>
        /// Fixed at construction; any non-null RequireValidation turns header markers on, and later
        /// changes to that property are not seen.
        /// </summary>
        private readonly bool _isValidationEnabled;
        /// <summary>
        /// Resolved per instance; builds widgets for sub-view-models by their runtime type.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        /// <summary>
        /// Suffix appended to headers of required fields; it reads the static StringResources,
        /// which is initialized before any instance field even though it is declared further down.
        /// </summary>
        private readonly string _validationDataLabel = StringResources.GetString("LoadAndSave.ValidationMarker");

        #endregion

        #region Constructor

        public VehicleDetailsPropertiesView(VehicleDetailsPropertiesViewModel viewModel)
        {

            _viewModel = viewModel;
            _disposable = new CompositeDisposable();
            if (_viewModel.RequireValidation != null)
            {
                _isValidationEnabled = true;
            }
            // Initialize creates the entries and button that Attach hooks, and LoadTheme styles
            // widgets Initialize made, ending with ShowAll.
            Initialize();
            Attach();
            LoadTheme();
        }
        #endregion
        
        #region Private Methods
        
        private void Attach()
        {

            // Each AttachMethodUp pairs a view model property with a setter that writes into the
            // widget, and the returned subscription is kept so Dispose ends it. The entry's
            // Changed handler carries edits the other way.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.VehicleId,SetVehicleIdEntry));
            _vehicleId.Changed += VehicleIdOnChanged;
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.EngineCode,SetEngineCodeEntry));
            _engineCode.Changed += EngineCodeOnChanged;
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Generation,SetGenerationEntry));
            _generation.Changed += GenerationOnChanged;
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.EcuModel,SetEcuModelEntry));
            _ecuModelEntry.Changed += EcuModelOnChanged;
            // Clicking the clear button drives the view model's ClearSelection.
            _disposable.Add(_clear.AttachObserver(_viewModel.ClearSelection));

            // These bindings match the widgets Initialize built under the same flag; otherwise
            // _notes and _labelSlider are null.
            if (_viewModel.ChannelLabelsAndNotesVisible)
            {
                _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Notes,SetNotesTextView));
                _viewModel.ChannelsCollection.CollectionChanged += OnChannelsChanged;
                _notes.Buffer.Changed += OnTextChanged;
                // Seeds the editor after hooking Changed; OnTextChanged then sees equal text and
                // writes nothing back.
                _notes.Buffer.Text = _viewModel.Notes;
            }
            // When a sub-view-model is replaced, the matching Put method rebuilds its autocomplete
            // widget in place.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ConfigurationVm, PutConfigVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.CylindersVm, PutCylindersVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.EcuMakeVm, PutEcuMakeVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.MakesListVm, PutMakesListVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ModelsListVm, PutModelsListVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.TestConditionVm, PutTestConditionsVm));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ModelsAutoCompleteEnabled, SetModelsEnabled));
        }
        /// <summary>
        /// Follows ModelsAutoCompleteEnabled after construction; CreateModelListBoxView sets the
        /// starting state.
        /// </summary>
        private void SetModelsEnabled(bool enabled)
        {
            _modelsListVmView.Sensitive = enabled;
        }
        /// <summary>
        /// Entry-to-model direction: writes only when the text differs, so the echo from
        /// SetGenerationEntry stops here instead of looping.
        /// </summary>
        private void GenerationOnChanged(object o, EventArgs args)
        {
            if(o != null && _generation.Buffer.Text != _viewModel.Generation)
                _viewModel.Generation = _generation.Buffer.Text;
        }
        
        /// <summary>
        /// Model-to-entry direction: null clears the entry, and equal text is left alone so Changed
        /// does not fire needlessly. Example: the model sets "X", the entry becomes "X", Changed
        /// fires, and GenerationOnChanged sees equal values and stops.
        /// </summary>
        private void SetGenerationEntry(string value)
        {
            if (value == null)
            {
                _generation.Buffer.Text = string.Empty;
                return;
            }

            if (_generation.Buffer.Text != value)
                _generation.Buffer.Text = value;
        }
        /// <summary>
        /// Same null-clears and write-only-on-difference rule as SetGenerationEntry, for the ECU
        /// model entry.
        /// </summary>
        private void SetEcuModelEntry(string value)
        {
            if (value == null)
            {
                _ecuModelEntry.Buffer.Text = string.Empty;
                return;
            }

            if (_ecuModelEntry.Buffer.Text != value)
                _ecuModelEntry.Buffer.Text = value;
        }
        /// <summary>
        /// Same equality guard as GenerationOnChanged, so model-driven text is not written back.
        /// </summary>
        private void EcuModelOnChanged(object o, EventArgs args)
        {
            if(o != null && _ecuModelEntry.Buffer.Text != _viewModel.EcuModel)
                _viewModel.EcuModel = _ecuModelEntry.Buffer.Text;
        }
        private void EngineCodeOnChanged(object o, EventArgs args)
        {
            if(o != null && _engineCode.Buffer.Text != _viewModel.EngineCode)
                _viewModel.EngineCode = _engineCode.Buffer.Text;
        }
        
        private void VehicleIdOnChanged(object o, EventArgs args)
        {
            if(o != null && _vehicleId.Buffer.Text != _viewModel.VehicleId)
                _viewModel.VehicleId = _vehicleId.Buffer.Text;
        }

        private void SetEngineCodeEntry(string value)
        {
            if (value == null)
            {
                _engineCode.Buffer.Text = string.Empty;
                return;
            }

            if (_engineCode.Buffer.Text != value)
                _engineCode.Buffer.Text = value;
        }

        private void SetVehicleIdEntry(string value)
        {
            if (value == null)
            {
                _vehicleId.Buffer.Text = string.Empty;
                return;
            }

            if (_vehicleId.Buffer.Text != value)
                _vehicleId.Buffer.Text = value;
        }

        /// <summary>
        /// Builds the fixed rows, then optionally appends spacer row 13, the labels header and list
        /// in rows 14 and 15, and an expanding spacer in row 16 that absorbs spare height. The
        /// notes follow in rows 17 and 18.
        /// </summary>
        private void Initialize()
        {
            DoLayout();
            CreateLabelRow();
            if (_viewModel != null && _viewModel.ChannelLabelsAndNotesVisible)
            {
                CreateVehicleDetailsRow(13, false);

                CreateNotesHeader();
                CreateVehicleDetailsRow(16, true);
                CreateNotesContent();
                
            }
        }

        /// <summary>
        /// Inner grid with 5-pixel margin and row gaps; CreateRecentVehicleListBox also creates the
        /// clear button, so row 0 is complete after that first call.
        /// </summary>
        private void DoLayout()
        {
            _grid = new Grid
            {
                Margin = 5,
                RowSpacing = 5
            };
            CreateRecentVehicleListBox();
            CreateVehicleDetailsRow();
            CreateHeaderRow();
            CreateValueRow();
            CreateColumn3Row();
            CreateColumn2Row();
            Attach(_grid,0,0,1,1);
        }

        /// <summary>
        /// An empty, horizontally expanding box in column 2, row 0, so spare width given to the
        /// grid lands in column 2, between the left and right field groups.
        /// </summary>
        private void CreateLabelRow()
        {
            var column1 = new HBox
            {
                Hexpand = true
            };
            _grid.Attach(column1,2,0,1,1);
        }
        
        /// <summary>
        /// Adds an empty 22-pixel row spanning all five columns; with expand true it also takes
        /// spare height. The default row 1 separates row 0 from the fields.
        /// </summary>
        private void CreateVehicleDetailsRow(int row = 1, bool expand = false)
        {
            var cell = new VBox
            {
                HeightRequest = 22,
                Vexpand = expand
            };
            _disposable.Add(cell);
            _grid.Attach(cell,0,row,5,1);
        }

        /// <summary>
        /// Left headers in column 0, aligned with the values CreateValueRow places in column 1;
        /// Transmission spans rows 7 and 8 to match its two-row selector. The second argument is
        /// the key looked up in RequireValidation.
        /// </summary>
        private void CreateHeaderRow()
        {
            var vehicleCell = CreateVehicleColumnHeader("VehicleDetails.VehicleID");
            _grid.Attach(vehicleCell,0,2,1,1);
            var makeCell = CreateVehicleColumnHeader("VehicleDetails.Make", "Make");
            _grid.Attach(makeCell,0,3,1,1);
            var modelCell = CreateVehicleColumnHeader("VehicleDetails.Model", "Model");
            _grid.Attach(modelCell,0,4,1,1);
            var generationColumnHeader = CreateVehicleColumnHeader("VehicleDetails.Generation");
            _grid.Attach(generationColumnHeader,0,5,1,1);
            var yearsColumnHeader = CreateVehicleColumnHeader("VehicleDetails.Year", "Year");
            _grid.Attach(yearsColumnHeader,0,6,1,1);
            var transmissionOptions = CreateVehicleColumnHeader("VehicleDetails.Transmission");
            _grid.Attach(transmissionOptions,0,7,1,2);
            var testConditionsColumnHeader = CreateVehicleColumnHeader("VehicleDetails.TestConditions");
            _grid.Attach(testConditionsColumnHeader,0,9,1,1);
        }
        
        /// <summary>
        /// Fills column 1 in rows 2 to 9, each widget sized by SetWidgetAllocation; the two-row
        /// transmission selector gets 2 × 22 = 44 pixels.
        /// </summary>
        private void CreateValueRow()
        {
            _vehicleId = CreateFixedEntry(_viewModel.VehicleId);

            SetWidgetAllocation(_vehicleId, 1);
            _grid.Attach(_vehicleId,1,2,1,1);
            CreateMakeListBoxView();
            CreateModelListBoxView();
            _generation = CreateFixedEntry(_viewModel.Generation);
            SetWidgetAllocation(_generation, 1);
            _grid.Attach(_generation,1,5,1,1);
            
            // The view locator picks the widget from the runtime type of the years view model.
            var yearsListBoxView = _viewLocator.CreateView(_viewModel.YearViewModel.GetType(),_viewModel.YearViewModel) as Widget;
            SetWidgetAllocation(yearsListBoxView, 1);
            _disposable.Add(yearsListBoxView);
            _grid.Attach(yearsListBoxView,1,6,1,1);
            // The first lambda picks the selected value, the second the available options, and the
            // string is a key pattern with a {0} placeholder.
            var transmissionVm = new MultiStateListRow<VehicleDetailsPropertiesViewModel>(_viewModel, vm => vm.SelectedTransmission,
                vm => vm.Transmission, "VehicleDetails.TransmissionType.{0}");
            
            SetWidgetAllocation(transmissionVm, 2);
            _disposable.Add(transmissionVm);
            _grid.Attach(transmissionVm,1,7,1,2);
            CreateTestConditionsListBoxView();
        }

        /// <summary>
        /// Creates or replaces one autocomplete widget at a grid cell. An existing widget is
        /// removed and disposed first, so a rebuild never leaves two widgets in the cell. If the
        /// located view is not a T, the field becomes null and nothing is attached.
        /// </summary>
        private void AttachAutoComplete<T>(
            ref T autoComplete, AutoCompleteListBoxViewModelBase vm,
            Grid grid,
            int col, int row, bool hasPadding)
            where T : AutoCompleteListBox
        {
            if (autoComplete != null)
            {
                grid.Remove(autoComplete);
                autoComplete.Dispose();
            }

            autoComplete = _viewLocator.CreateView(vm.GetType(), vm) as T;
            if (autoComplete != null)
            {
                _disposable.Add(autoComplete);
                ApplyDefaultStyle(autoComplete, 1, hasPadding);
                grid.Attach(autoComplete, col, row, 1, 1);
                // Widgets built after the constructor's ShowAll start hidden in GTK, so each new
                // one is shown here.
                autoComplete.ShowAll();
            }
        }
        /// <summary>
        /// Same sizing as SetWidgetAllocation, plus end-ellipsizing of long text inside the fixed
        /// 192-pixel width.
        /// </summary>
        private void ApplyDefaultStyle(AutoCompleteListBox widget, int rowSpan, bool hasPadding)
        {
            if (widget == null)
            {
                return;
            }

            widget.HeightRequest = 22 * rowSpan;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.End;
            widget.Vexpand = false;
            widget.Hexpand = false;
            // Right-column widgets pass hasPadding to keep an 8-pixel right margin.
            widget.MarginRight = hasPadding
                ? 8
                : 0;
            widget.Ellipsize = Pango.EllipsizeMode.End;
        }
        /// <summary>
        /// Gives a value widget a fixed 192-pixel width and 22 pixels of height per row spanned,
        /// end-aligned and vertically centred; for example, rowSpan 2 gives 44. Null widgets are
        /// skipped.
        /// </summary>
        private void SetWidgetAllocation(Widget widget, int rowSpan, bool hasPadding = false)
        {
            if (widget == null)
            {
                return;
            }

            widget.HeightRequest = 22 * rowSpan;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.End;
            widget.Vexpand = false;
            widget.Hexpand = false;
            widget.MarginRight = hasPadding
                ? 8
                : 0;
        }

        private void CreateTestConditionsListBoxView()
        {
            AttachAutoComplete(ref _testConditionVmView, _viewModel.TestConditionVm, _grid, 1,9,false);
        }
        
        private void CreateMakeListBoxView()
        {
            AttachAutoComplete(ref _makeListVmView, _viewModel.MakesListVm, _grid, 1, 3, false);
        }
        
        private void CreateModelListBoxView()
        {
            AttachAutoComplete(ref _modelsListVmView, _viewModel.ModelsListVm, _grid, 1, 4, false);
            // A rebuilt widget would otherwise ignore the current flag, so
            // ModelsAutoCompleteEnabled is reapplied on every rebuild.
            _modelsListVmView.Sensitive = _viewModel.ModelsAutoCompleteEnabled;
        }

        /// <summary>
        /// Fills column 4 in rows 2 to 12 with right padding; each fuel selector spans two rows,
        /// matching its header in CreateColumn3Row.
        /// </summary>
        private void CreateColumn2Row()
        {
            _engineCode = CreateFixedEntry(_viewModel.EngineCode);
            
            SetWidgetAllocation(_engineCode, 1,true);
            _grid.Attach(_engineCode,4,2,1,1);
            var primaryFuelTypeVm = new MultiStateListRow<VehicleDetailsPropertiesViewModel>(_viewModel, vm => vm.PrimaryFuelType,
                vm => vm.FuelTypes, "VehicleDetails.FuelType.{0}");
            
            SetWidgetAllocation(primaryFuelTypeVm, 2,true);
            _disposable.Add(primaryFuelTypeVm);
            _grid.Attach(primaryFuelTypeVm,4,3,1,2);
            var secFuelTypeVm = new MultiStateListRow<VehicleDetailsPropertiesViewModel>(_viewModel, vm => vm.SecondaryFuelType,
                vm => vm.FuelTypes, "VehicleDetails.FuelType.{0}");
            
            SetWidgetAllocation(secFuelTypeVm, 2,true);
            _disposable.Add(secFuelTypeVm);
            _grid.Attach(secFuelTypeVm,4,5,1,2);
            // Cylinders and configuration take rows 7 and 8, between the fuel rows and the
            // capacity views.
            CreateCylindersListBoxView();
            CreateConfigurationListBoxView();
            // The metric and imperial capacity views come from the view locator and sit in rows 9
            // and 10.
            var engineCapacityMetric = _viewLocator.CreateView(_viewModel.LitresViewModel.GetType(), _viewModel.LitresViewModel) as Widget;
            SetWidgetAllocation(engineCapacityMetric, 1,true);
            _disposable.Add(engineCapacityMetric);
            _grid.Attach(engineCapacityMetric,4,9,1,1);
            var engineCapacityImperial = _viewLocator.CreateView(_viewModel.CubicInchesViewModel.GetType(), _viewModel.CubicInchesViewModel) as Widget;
            SetWidgetAllocation(engineCapacityImperial, 1,true);
            _disposable.Add(engineCapacityImperial);
            _grid.Attach(engineCapacityImperial,4,10,1,1);
            CreateECUMakeListBoxView();
            _ecuModelEntry = CreateFixedEntry(_viewModel.EcuModel);
            
            SetWidgetAllocation(_ecuModelEntry, 1,true);
            _grid.Attach(_ecuModelEntry,4,12,1,1);
        }
        private void CreateConfigurationListBoxView()
        {
            AttachAutoComplete(ref _configurationVmView, _viewModel.ConfigurationVm, _grid, 4, 8, true);
        }

        private void CreateCylindersListBoxView()
        {
            AttachAutoComplete(ref _cylindersVmView, _viewModel.CylindersVm, _grid, 4, 7, true);
        }
        
        private void CreateECUMakeListBoxView()
        {
            AttachAutoComplete(ref _ecuMakeVmView, _viewModel.EcuMakeVm, _grid, 4, 11, true);
        }
        
        /// <summary>
        /// Right headers in column 3; both capacity headers pass the same validation key, so they
        /// are marked together or not at all.
        /// </summary>
        private void CreateColumn3Row()
        {
            var vehicleCell = CreateVehicleColumnHeader("VehicleDetails.EngineCode");
            _grid.Attach(vehicleCell,3,2,1,1);
            var fuelCell = CreateVehicleColumnHeader("VehicleDetails.PrimaryFuel", "PrimaryFuelType");
            _grid.Attach(fuelCell,3,3,1,2);
            var fuelCell2 = CreateVehicleColumnHeader("VehicleDetails.SecondaryFuel");
            _grid.Attach(fuelCell2,3,5,1,2);
            var cylinderOptions = CreateVehicleColumnHeader("VehicleDetails.Cylinders");
            _grid.Attach(cylinderOptions,3,7,1,1);
            var configurationOptions = CreateVehicleColumnHeader("VehicleDetails.Configuration");
            _grid.Attach(configurationOptions,3,8,1,1);
            var engineColumnHeader = CreateVehicleColumnHeader("VehicleDetails.EngineCapacityMetric", "EngineCapacity");
            _grid.Attach(engineColumnHeader,3,9,1,1);
            var engineLabelColumnHeader = CreateVehicleColumnHeader("VehicleDetails.EngineCapacityImperial", "EngineCapacity");
            _grid.Attach(engineLabelColumnHeader,3,10,1,1);
            var ecuMakeColumnHeader = CreateVehicleColumnHeader("VehicleDetails.ECUMake");
            _grid.Attach(ecuMakeColumnHeader,3,11,1,1);
            var ecuModelColumnHeader = CreateVehicleColumnHeader("VehicleDetails.ECUModel");
            _grid.Attach(ecuModelColumnHeader,3,12,1,1);
        }

        

        /// <summary>
        /// Row 0 holds the label in column 0 and the list across columns 1 to 3, then the clear
        /// button.
        /// </summary>
        private void CreateRecentVehicleListBox()
        {
            var recentVehiclesLabel = CreateVehicleColumnHeader("VehicleDetails.RecentVehicles");
            _grid.Attach(recentVehiclesLabel, 0, 0, 1, 1);
            var recentVehicleView = _viewLocator.CreateView(_viewModel.RecentVehicleListBoxVm.GetType(),_viewModel.RecentVehicleListBoxVm) as RecentVehicleAutoCompleteListBoxView;
            if (recentVehicleView != null)
            {
                recentVehicleView.HeightRequest = 22;
                recentVehicleView.Halign = Align.Fill;
                recentVehicleView.Valign = Align.Center;
                // Unhooking is registered as a disposable so that disposing this view also
                // detaches the handler.
                recentVehicleView.SizeAllocated += OnRecentVehicleSizeAllocated;
                _disposable.Add(Disposable.Create(() => recentVehicleView.SizeAllocated -= OnRecentVehicleSizeAllocated));
                _disposable.Add(recentVehicleView);
                _grid.Attach(recentVehicleView, 1, 0, 3, 1);
            }
            CreateButtonRow();
        }

        /// <summary>
        /// Copies each allocated width into the width request, so the list keeps asking for at
        /// least the width it last received and does not shrink back.
        /// </summary>
        private void OnRecentVehicleSizeAllocated(object o, SizeAllocatedArgs args)
        {
            var view = o as RecentVehicleAutoCompleteListBoxView;
            if (view != null)
                view.WidthRequest = args.Allocation.Width;
        }

        /// <summary>
        /// Spans columns 4 and 5 in row 0, with the same 8-pixel right margin as the padded right
        /// column.
        /// </summary>
        private void CreateButtonRow()
        {
            _clear = new FixedButton(true, true)
            {
                WidthRequest = 128,
                HeightRequest = 22,
                Halign = Align.End,
                Valign = Align.Center,
                Name = "ClearButton",
                MarginRight = 8
            };
            // Localize returns a disposable, kept so the text binding ends with this view.
            _disposable.Add(_clear.Localize("VehicleDetails.ClearDetails"));
            _disposable.Add(_clear);
            _grid.Attach(_clear,4,0,2,1);
        }

        
        /// <summary>
        /// Builds a wrapping, top-left label inside a 140-pixel FixedBox that expands vertically,
        /// so the header fills multi-row cells. When validation is enabled and RequireValidation
        /// contains the given key, the marker text is appended; for example, a listed "Make" marks
        /// the Make header.
        /// </summary>
        private FixedBox CreateVehicleColumnHeader(string localisationKey, string validation = "")
        {
            var cellLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Yalign = 0,
                Xalign = 0,
                MarginTop = 5,
                Wrap = true
            };
            _disposable.Add(cellLabel.Localize(localisationKey));
            
            if (_isValidationEnabled)
            {
                if (_viewModel.RequireValidation != null &&
                    _viewModel.RequireValidation.Contains(validation))
                {
                    cellLabel.LabelProp += _validationDataLabel;
                }
            }
            
            var cell = new FixedBox(true, true)
            {
                Halign = Align.Start,
                Valign = Align.Fill,
                Vexpand = true,
                WidthRequest = 140
            };
            _disposable.Add(cell);
            cell.Add(cellLabel);
            return cell;
        }

        

        #endregion
        
        /// <summary>
        /// A framed entry seeded with the view model's value; its border and font come later from
        /// WidgetStyle, which matches the exact Entry type.
        /// </summary>
        private Entry CreateFixedEntry(string value)
        {
            return new Entry
            {
                Text = value, HasFrame = true
            };
        }

        private static readonly Localizer StringResources = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Places the header in row 14 and the channel labels list in row 15 across all five
        /// columns, hosted in a slider sized by channel count.
        /// </summary>
        private void CreateNotesHeader()
        {
            var cell = CreateVehicleColumnHeader("ChannelLabels.ChannelLabelsToolWindowTitle");
            // Alone in its row, the header's FixedBox keeps only its own height: one label row's.
            cell.HeightRequest = 27;
            cell.MarginBottom = 5;
            _grid.Attach(cell, 0, 14, 1, 1);

            _labelSlider = new ThemedSlider(true, false, false, null, null);
            _disposable.Add(_labelSlider);

            // Sets the starting height from the current channel count; OnChannelsChanged keeps it
            // current afterwards.
            UpdateLabelSliderHeight();

            var view = new ChannelLabelsView(_viewModel.ChannelsCollection)
            {
                Margin = 0,
                Valign = Align.Start,
                Halign = Align.Fill,
                Hexpand = true
            };
            _disposable.Add(view);
            _labelSlider.Add(view);
            _grid.Attach(_labelSlider, 0, 15, 5, 1);
        } 
        /// <summary>
        /// Places the notes label in row 17 and, in row 18, a 52-pixel bordered slider hosting the
        /// word-wrapping editor.
        /// </summary>
        private void CreateNotesContent()
        {
            var notesLabel = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15
            };
            _disposable.Add(notesLabel.Localize("Toolbars.Notes.Label"));
            _grid.Attach(notesLabel, 0, 17, 1, 1);

            _vicNotesSlider = new ThemedSlider(true, false, true, null, null)
            {
                HeightRequest = 52,
                MarginRight = 8,
                Hexpand = false,
                Vexpand = false,
                Halign = Align.Fill,
            };
            _disposable.Add(_vicNotesSlider);
            _notes = new TextView
            {
                Editable = true,
                Justification = Justification.Left,
                CursorVisible = true,
                WrapMode = WrapMode.WordChar,
                Hexpand = false,
                Vexpand = false,
                Halign = Align.Fill,
                MarginRight = 5,
            };
            _vicNotesSlider.Add(_notes);
            _grid.Attach(_vicNotesSlider, 0, 18, 5, 1);
        }
        private void OnChannelsChanged(object o, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            UpdateLabelSliderHeight();
        }
        
        /// <summary>
        /// 27 pixels per channel, capped at four: 2 channels give 54, 7 channels give 108, and none
        /// gives 0.
        /// </summary>
        private void UpdateLabelSliderHeight()
        {
            var channelCount = _viewModel.ChannelsCollection.Count;
            _labelSlider.HeightRequest = 27 * (channelCount <= 4 ? channelCount : 4);
        }
        
        /// <summary>
        /// Editor-to-model direction with the same equality guard as the entries.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs args)
        {
            if(sender != null && _notes.Buffer.Text != _viewModel.Notes)
                _viewModel.Notes = _notes.Buffer.Text;
        }
        
        /// <summary>
        /// Unlike the entry setters, a null value leaves the current text in place rather than
        /// clearing it.
        /// </summary>
        private void SetNotesTextView(string value)
        {
            if(value != null && _notes.Buffer.Text != value)
                _notes.Buffer.Text = value;
        }

        /// <summary>
        /// Runs last because it styles widgets made by Initialize, then shows the whole tree.
        /// </summary>
        private void LoadTheme()
        {
            const string themeData = @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$noneCornerRadius}};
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
            _theme = new ThemeCssProvider(themeData, null);
            _disposable.Add(_theme);
            if (_viewModel.ChannelLabelsAndNotesVisible)
            {
                // The notes widgets exist only in this case.
                _theme.ThemeWidget(_vicNotesSlider, new[] {"bordered_box"});
                _theme.ThemeWidget(_notes, "entry_normal_text");
            }
            // Only the grid's direct children are visited. The four entries get the border and
            // text classes, while header labels inside FixedBox are reached through their box.
            WidgetStyle(_grid.AllChildren);

            ShowAll();
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of Entry, Label or FixedBox are skipped, and
        /// each widget matches at most one branch.
        /// </summary>
        private void WidgetStyle(IEnumerable enumerable)
        {
            foreach (Widget widget in enumerable)
            {
                if (widget.GetType() == typeof(Entry))
                {
                    _theme.ThemeWidget(widget, new[] {"bordered_box", "entry_normal_text"});
                }
                if (widget.GetType() == typeof(Label))
                {
                    _theme.ThemeWidget(widget, "velbebex_medium_font_size");
                }
                if (widget.GetType() == typeof(FixedBox))
                {
                    _theme.ThemeWidget(widget, "velbebex_medium_font_size");
                }
            }
        }
        /// <summary>
        /// Disposes subscriptions and owned widgets first, then detaches the entry handlers and the
        /// channels handler; _notes is checked because it exists only with the notes section.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
                if (_notes != null)
                {
                    _notes.Buffer.Changed -= OnTextChanged;
                }
                _vehicleId.Changed -= VehicleIdOnChanged;
                _engineCode.Changed -= EngineCodeOnChanged;
                _generation.Changed -= GenerationOnChanged;
                _ecuModelEntry.Changed -= EcuModelOnChanged;
                _viewModel.ChannelsCollection.CollectionChanged -= OnChannelsChanged;
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The argument is unused; the rebuild reads the current ConfigurationVm from the view
        /// model.
        /// </summary>
        private void PutConfigVm(ConfigurationAutoCompleteListBoxViewModel args)
        {
            CreateConfigurationListBoxView();
        }

        /// <summary>
        /// The argument is unused; the rebuild reads CylindersVm from the view model.
        /// </summary>
        private void PutCylindersVm(CylindersAutoCompleteListBoxViewModel args)
        {
            CreateCylindersListBoxView();
        }

        private void PutEcuMakeVm(EcuMakeAutoCompleteListBoxViewModel args)
        {
            CreateECUMakeListBoxView();
        }

        private void PutMakesListVm(MakesAutoCompleteListBoxViewModel args)
        {
            CreateMakeListBoxView();
        }

        private void PutModelsListVm(ModelsAutoCompleteListBoxViewModel args)
        {
            CreateModelListBoxView();
        }

        /// <summary>
        /// The argument is unused; the rebuild reads TestConditionVm from the view model.
        /// </summary>
        private void PutTestConditionsVm(TestConditionsAutoCompleteListBoxViewModel vm)
        {
            CreateTestConditionsListBoxView();
        }
    }
}
