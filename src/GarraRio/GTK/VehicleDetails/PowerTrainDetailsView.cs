/*
 * Builds a two-column GTK card for editing a vehicle's power train and keeps it in step with a
 * PowerTrainDetailsViewModel. The constructor lays out the widgets, then wires the bindings, then
 * asks the view model to invalidate. Row 0 holds the power-train type selector across both
 * columns. Row 1 holds a left stack (fuels, engine code, total power, transmission, ECU) and a
 * right stack (cylinders, configuration, capacities, battery, motors). Engine code and ECU model
 * are bound both ways through entry Changed events and view-model subscriptions, while the
 * right-hand rows are shown or hidden from view-model flags.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.ViewModels.VehicleDetails;
using static Velbebex.MVVM.Resources.LocalizerExtensions;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using static Velbebex.MVVM.IoC.VelbebexIoC;
using GarraRioViews;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Root grid of the card; it owns every child widget and subscription through one
    /// CompositeDisposable.
    /// </summary>
    public class PowerTrainDetailsView : Grid
    {
        private readonly PowerTrainDetailsViewModel viewModel;
        /// <summary>
        /// Collects the CSS provider, created widgets, child views and view-model subscriptions so
        /// Dispose can release them all in one call.
        /// </summary>
        private readonly CompositeDisposable disposables;
        private readonly ThemeCssProvider css;
        private readonly IViewLocator viewLocator;
        /// <summary>
        /// Resolved once for the type from the IoC container's default instance; used only to
        /// append the required-for-upload marker to labels.
        /// </summary>
        private static readonly Localizer localizer = Default.Resolve<Localizer>(DefaultInstanceName)!;
        /// <summary>
        /// Combined with each row's own requiredForUpload argument; the marker is added only when
        /// both are true.
        /// </summary>
        private readonly bool requiredForUploadMarkerVisible;
        private NoClickThroughEntry engineCodeEntry;
        private NoClickThroughEntry ecuModelEntry;
        /// <summary>
        /// The right-hand row grids are kept as fields so the visibility handlers can show or hide
        /// a whole label-plus-control row at once.
        /// </summary>
        private Grid engineCapacityImperialGrid;
        private Grid engineCapacityMetricGrid;
        private Grid configurationGrid;
        private Grid cylindersGrid;
        private Grid batteryCapacityGrid;
        private Grid batteryVoltageGrid;
        private Grid numberOfMotorsGrid;

        /// <summary>
        /// CSS for the classes "entry" and "card" used by ThemeWidget in this view; values in
        /// double braces are placeholders, not literal CSS.
        /// </summary>
        private const string CssTemplate =
            "\r\n.entry {\r\n" +
            "  font-size: {{$mediumFont}};\r\n" +
            "  font-stretch: ultra-condensed;\r\n" +
            "  color: {{MainWindowForegroundColor}};\r\n" +
            "  padding: 1px;\r\n" +
            "  border: 1px solid {{TextBoxEnabledBorderColor}};\r\n" +
            "  border-radius: {{$noneCornerRadius}};\r\n" +
            "  background-color: {{DialogBackgroundColor}};\r\n" +
            "}\r\n" +
            ".entry:selected {\r\n" +
            "  background-color: {{TextBoxEnabledBorderColor}};\r\n" +
            "  color: {{CalculatorTextBoxFontColor}};\r\n" +
            "}\r\n" +
            ".card {\r\n" +
            "  border: 1px solid {{MainWindowBackgroundColor}};\r\n" +
            "  border-radius: {{$normalCornerRadius}};\r\n" +
            "  background-color: {{DialogBackgroundColor}};\r\n" +
            "  padding: 2.5px 5px;\r\n" +
            "}\r\n";

        /// <summary>
        /// Child views are built from the view model's sub-view-models with the null-forgiving
        /// operator, so those sub-view-models must already be set, or GetType throws
        /// NullReferenceException during construction.
        /// </summary>
        public PowerTrainDetailsView(PowerTrainDetailsViewModel viewModel, bool requiredForUploadMarkerVisible)
        {
            this.viewModel = viewModel;
            this.requiredForUploadMarkerVisible = requiredForUploadMarkerVisible;
            viewLocator = Default.Resolve<IViewLocator>(DefaultInstanceName)!;
            disposables = new CompositeDisposable();
            // The provider must exist before BuildView, which themes widgets through it, and it is
            // registered for disposal with the rest.
            css = new ThemeCssProvider(CssTemplate, null);
            disposables.Add(css);
            // BuildView must run before ConfigureViewModelBindings, because the bindings hook the
            // Changed events of engineCodeEntry and ecuModelEntry, which are null until BuildView
            // assigns them.
            BuildView();
            ConfigureViewModelBindings();
            // Runs only after the bindings are attached, so any change notifications it raises
            // reach the handlers below.
            viewModel.Invalidate();
        }

        private void BuildView()
        {
            // Makes both grid columns the same width, so the left and right stacks in row 1 share
            // the card evenly.
            ColumnHomogeneous = true;
            css.ThemeWidget(this, "card");
            // Power-train type selector; its label row is added to the grid at the end of
            // BuildView, spanning both columns.
            MultiStateListRow<PowerTrainDetailsViewModel> powerTrainTypeEntry =
                new MultiStateListRow<PowerTrainDetailsViewModel>(
                    viewModel
                    , (vm) => vm.PowerTrain
                    , (vm) => vm.PowerTrainChoices
                    , "VehicleDetails.PowerTrain.{0}"
                    , null
                    , MultiStateListOrientation.Horizontal
                    , null
                    , true
                    , 3
                    , -1
                    , -1
                    , false
                    , false
                    , 10
                )
                {
                    HeightRequest = 22,
                    Valign = Align.Center,
                    Halign = Align.End,
                    Vexpand = false,
                    Hexpand = false,
                    MarginTop = 2,
                    MarginBottom = 7
                };
            disposables.Add(powerTrainTypeEntry);

            VBox powerTrainLeftStack =
                new VBox()
                {
                    Name = "PowertrainDetailsLeftStack",
                    Halign = Align.Start,
                    Valign = Align.Start
                };
            disposables.Add(powerTrainLeftStack);
            // Fuel, transmission and motor selectors share this argument pattern; the format
            // string is combined with each choice to build its display key.
            MultiStateListRow<PowerTrainDetailsViewModel> primaryFuelEntry =
                new MultiStateListRow<PowerTrainDetailsViewModel>(
                    viewModel
                    , (vm) => vm.PrimaryFuel
                    , (vm) => vm.FuelTypeChoices
                    , "VehicleDetails.FuelType.{0}"
                    , null
                    , MultiStateListOrientation.Horizontal
                    , null
                    , true
                    , 3
                    , -1
                    , -1
                    , true
                    , true
                    , 0
                );

            // Two rows give a height request of 22 × 2 = 44 pixels with the fixed width of 192.
            OnlyWidthHeightAlign(primaryFuelEntry, 2);
            disposables.Add(primaryFuelEntry);
            
            // Each left-stack row is packed without expand or fill and with 2 pixels of padding;
            // the primary fuel label is flagged as required for upload.
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.PrimaryFuel", primaryFuelEntry, 2, true), false, false, 2);

            MultiStateListRow<PowerTrainDetailsViewModel> secondaryFuelEntry =
                new MultiStateListRow<PowerTrainDetailsViewModel>(
                    viewModel
                    , (vm) => vm.SecondaryFuel
                    , (vm) => vm.FuelTypeChoices
                    , "VehicleDetails.FuelType.{0}"
                    , null
                    , MultiStateListOrientation.Horizontal
                    , null
                    , true
                    , 3
                    , -1
                    , -1
                    , true
                    , true
                    , 0
                );
            OnlyWidthHeightAlign(secondaryFuelEntry, 2);
            disposables.Add(secondaryFuelEntry);
            
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.SecondaryFuel", secondaryFuelEntry, 2), false, false, 2);
            
            // Seeded with the current view-model value; later changes arrive through
            // ProcessViewModelEngineCodeMove.
            engineCodeEntry = CreateTextEntry(viewModel.EngineCode);
            OnlyWidthHeightAlign(engineCodeEntry, 1);
            
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.EngineCode", engineCodeEntry, 1), false, false, 2);

            // The view locator picks the view from the runtime type of the sub-view-model; the
            // cast yields null if the returned object is not a Widget, and OnlyWidthHeightAlign
            // then skips it.
            Widget? totalPowerWidget = viewLocator.CreateView(viewModel.TotalPowerVm!.GetType(), viewModel.TotalPowerVm) as Widget;
            OnlyWidthHeightAlign(totalPowerWidget, 1);
            disposables.Add(totalPowerWidget);
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.TotalPower", totalPowerWidget, 1), false, false, 2);
            
            MultiStateListRow<PowerTrainDetailsViewModel> transmissionEntry =
                new MultiStateListRow<PowerTrainDetailsViewModel>(
                    viewModel
                    , (vm) => vm.Transmission
                    , (vm) => vm.TransmissionChoices
                    , "VehicleDetails.TransmissionType.{0}"
                    , null
                    , MultiStateListOrientation.Horizontal
                    , null
                    , true
                    , 3
                    , -1
                    , -1
                    , true
                    , true
                    , 0
                );
            OnlyWidthHeightAlign(transmissionEntry, 2);
            disposables.Add(transmissionEntry);
            
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.Transmission", transmissionEntry, 2), false, false, 2);

            EcuMakeAutoCompleteListBoxView? ecuMakeView = viewLocator.CreateView(viewModel.EcuMakeVm!.GetType(), viewModel.EcuMakeVm) as EcuMakeAutoCompleteListBoxView;
            // The single-argument call binds to the AutoCompleteListBox overload, which always
            // uses a 22-pixel height.
            OnlyWidthHeightAlign(ecuMakeView);
            disposables.Add(ecuMakeView);
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.ECUMake", ecuMakeView, 1), false, false, 2);
            
            ecuModelEntry = CreateTextEntry(viewModel.EcuModel);
            OnlyWidthHeightAlign(ecuModelEntry, 1);
            
            powerTrainLeftStack.PackStart(CreateLabelEntryGrid("VehicleDetails.ECUModel", ecuModelEntry, 1), false, false, 2);
            
            VBox powerTrainRightStack =
                new VBox()
                {
                    Name = "PowertrainDetailsRightStack",
                    Halign = Align.End,
                    Valign = Align.Start
                };

            disposables.Add(powerTrainRightStack);
            CylindersAutoCompleteListBoxView? cylindersView = viewLocator.CreateView(viewModel.CylindersVm!.GetType(), viewModel.CylindersVm) as CylindersAutoCompleteListBoxView;
            OnlyWidthHeightAlign(cylindersView);
            disposables.Add(cylindersView);
            // Stored so ProcessViewModelCylindersVisibilityMove can toggle the whole row.
            cylindersGrid = CreateLabelEntryGrid("VehicleDetails.Cylinders", cylindersView, 1);
            powerTrainRightStack.PackStart(cylindersGrid, false, false, 2);

            ConfigurationAutoCompleteListBoxView? configurationView = viewLocator.CreateView(viewModel.ConfigurationVm!.GetType(), viewModel.ConfigurationVm) as ConfigurationAutoCompleteListBoxView;
            OnlyWidthHeightAlign(configurationView);
            disposables.Add(configurationView);
            configurationGrid = CreateLabelEntryGrid("VehicleDetails.Configuration", configurationView, 1);
            powerTrainRightStack.PackStart(configurationGrid, false, false, 2);
            
            Widget? metricEngineCapacityView = viewLocator.CreateView(viewModel.LitresViewModel!.GetType(), viewModel.LitresViewModel) as Widget;
            OnlyWidthHeightAlign(metricEngineCapacityView, 1);
            disposables.Add(metricEngineCapacityView);
            // Both the metric and imperial capacity rows are flagged as required for upload.
            engineCapacityMetricGrid = CreateLabelEntryGrid("VehicleDetails.EngineCapacityMetric", metricEngineCapacityView, 1, true);
            powerTrainRightStack.PackStart(engineCapacityMetricGrid, false, false, 2);
            
            Widget? imperialEngineCapacityView = viewLocator.CreateView(viewModel.CubicInchesViewModel!.GetType(), viewModel.CubicInchesViewModel) as Widget;
            OnlyWidthHeightAlign(imperialEngineCapacityView, 1);
            disposables.Add(imperialEngineCapacityView);
            engineCapacityImperialGrid = CreateLabelEntryGrid("VehicleDetails.EngineCapacityImperial", imperialEngineCapacityView, 1, true);
            powerTrainRightStack.PackStart(engineCapacityImperialGrid, false, false, 2);

            Widget? batteryCapacityView = viewLocator.CreateView(viewModel.BatteryCapacityVm!.GetType(), viewModel.BatteryCapacityVm) as Widget;
            OnlyWidthHeightAlign(batteryCapacityView, 1);
            disposables.Add(batteryCapacityView);
            batteryCapacityGrid = CreateLabelEntryGrid("VehicleDetails.BatteryCapacity", batteryCapacityView, 1, true);
            powerTrainRightStack.PackStart(batteryCapacityGrid, false, false, 2);

            Widget? batteryVoltageView = viewLocator.CreateView(viewModel.BatteryVoltageVm!.GetType(), viewModel.BatteryVoltageVm) as Widget;
            OnlyWidthHeightAlign(batteryVoltageView, 1);
            disposables.Add(batteryVoltageView);
            batteryVoltageGrid = CreateLabelEntryGrid("VehicleDetails.BatteryVoltage", batteryVoltageView, 1);
            powerTrainRightStack.PackStart(batteryVoltageGrid, false, false, 2);

            // Unlike the other selectors, this one passes 4 in the position where the others pass
            // 3.
            MultiStateListRow<PowerTrainDetailsViewModel> numberOfMotorsEntry =
                new MultiStateListRow<PowerTrainDetailsViewModel>(
                    viewModel
                    , (vm) => vm.NumberOfMotors
                    , (vm) => vm.NumberOfMotorsChoices
                    , "VehicleDetails.NumberOfMotors.{0}"
                    , null
                    , MultiStateListOrientation.Horizontal
                    , null
                    , true
                    , 4
                    , -1
                    , -1
                    , true
                    , true
                    , 0
                );
            OnlyWidthHeightAlign(numberOfMotorsEntry, 1);
            disposables.Add(numberOfMotorsEntry);

            numberOfMotorsGrid = CreateLabelEntryGrid("VehicleDetails.NumberOfMotors", numberOfMotorsEntry, 1, false);
            powerTrainRightStack.PackStart(numberOfMotorsGrid, false, false, 2);

            // Row 0 spans both columns (width 2); the two stacks then take one column each in row
            // 1.
            Attach(CreateLabelEntryGrid("VehicleDetails.PowerTrain", powerTrainTypeEntry, 1, true), left: 0, top: 0, width: 2, height: 1);
            Attach(powerTrainLeftStack, left: 0, top: 1, width: 1, height: 1);
            Attach(powerTrainRightStack, left: 1, top: 1, width: 1, height: 1);
        }

        /// <summary>
        /// Each AttachMethodUp subscription is stored so Dispose ends it. The entry Changed
        /// handlers are plain events, which Dispose removes separately.
        /// </summary>
        private void ConfigureViewModelBindings()
        {
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.EngineCode
                    , fn: ProcessViewModelEngineCodeMove
                )
            );
            // Entry-to-view-model direction for the engine code; the view-model-to-entry direction
            // is the subscription above.
            engineCodeEntry.Changed += ProcessEngineCodeEntryValueChanged;
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.EcuModel
                    , fn: ProcessViewModelEcuModelMove
                )
            );
            ecuModelEntry.Changed += ProcessEcuModelEntryValueChanged;
            // IsCapacityVisible drives two handlers, one for the imperial row and one for the
            // metric row, so both capacity rows always share one visibility.
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsCapacityVisible
                    , fn: ProcessViewModelCapacityVisibilityMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsCapacityVisible
                    , fn: ProcessViewModelLitresMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsConfigurationVisible
                    , fn: ProcessViewModelConfigurationVisibilityMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsCylindersVisible
                    , fn: ProcessViewModelCylindersVisibilityMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsBatteryCapacityVisible
                    , fn: ProcessViewModelBatteryCapacityVisibilityMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsBatteryVoltageVisible
                    , fn: ProcessViewModelBatteryVoltageVisibilityMove
                )
            );
            disposables.Add(
                viewModel.AttachMethodUp(
                    expr: () => viewModel.IsNumberOfMotorsVisible
                    , fn: ProcessViewModelNumberOfMotorsVisibilityMove
                )
            );
        }
        /// <summary>
        /// Writes only when the text differs. Without this guard, setting Buffer.Text would raise
        /// Changed again and echo the value back into the view model. A null value is shown as
        /// empty text.
        /// </summary>
        private void ProcessViewModelEngineCodeMove(string value)
        {
            if (engineCodeEntry.Buffer.Text != value)
            {
                engineCodeEntry.Buffer.Text = value ?? string.Empty;
            }
        }
        /// <summary>
        /// Pushes user edits to the view model. The inequality check stops a round trip: after
        /// ProcessViewModelEngineCodeMove sets the text, the values already match, so nothing is
        /// written back.
        /// </summary>
        private void ProcessEngineCodeEntryValueChanged(object? sender, EventArgs e)
        {
            if (sender is not null && engineCodeEntry.Buffer.Text != viewModel.EngineCode)
            {
                viewModel.EngineCode = engineCodeEntry.Buffer.Text;
            }
        }
        /// <summary>
        /// Same guarded update as the engine code, for the ECU model entry.
        /// </summary>
        private void ProcessViewModelEcuModelMove(string value)
        {
            if (ecuModelEntry.Buffer.Text != value)
            {
                ecuModelEntry.Buffer.Text = value ?? string.Empty;
            }
        }
        /// <summary>
        /// Mirrors ProcessEngineCodeEntryValueChanged for the ECU model; equal text is not written
        /// back.
        /// </summary>
        private void ProcessEcuModelEntryValueChanged(object? sender, EventArgs e)
        {
            if (sender is not null && ecuModelEntry.Buffer.Text != viewModel.EcuModel)
            {
                viewModel.EcuModel = ecuModelEntry.Buffer.Text;
            }
        }
        /// <summary>
        /// Toggles the imperial capacity row; it is subscribed to IsCapacityVisible.
        /// </summary>
        private void ProcessViewModelCapacityVisibilityMove(bool visible)
        {
            SetVisibility(engineCapacityImperialGrid, visible);
        }
        /// <summary>
        /// Toggles the metric capacity row; it is subscribed to the same IsCapacityVisible flag as
        /// the imperial row.
        /// </summary>
        private void ProcessViewModelLitresMove(bool visible)
        {
            SetVisibility(engineCapacityMetricGrid, visible);
        }
        private void ProcessViewModelConfigurationVisibilityMove(bool visible)
        {
            SetVisibility(configurationGrid, visible);
        }
        private void ProcessViewModelCylindersVisibilityMove(bool visible)
        {
            SetVisibility(cylindersGrid, visible);
        }
        private void ProcessViewModelBatteryCapacityVisibilityMove(bool visible)
        {
            SetVisibility(batteryCapacityGrid, visible);
        }
        private void ProcessViewModelBatteryVoltageVisibilityMove(bool visible)
        {
            SetVisibility(batteryVoltageGrid, visible);
        }

        private void ProcessViewModelNumberOfMotorsVisibilityMove(bool visible)
        {
            SetVisibility(numberOfMotorsGrid, visible);
        }
        /// <summary>
        /// Show or Hide on the row grid affects both the label and its control; when hidden, GTK
        /// gives the row no space in the stack.
        /// </summary>
        private void SetVisibility(Widget widget, bool visibility)
        {
            if(visibility)
            {
                widget.Show();
                return;
            }
            widget.Hide();
            return;
        }

        /// <summary>
        /// Creates a framed text entry styled with the "entry" CSS class and registers it for
        /// disposal; the caller must attach it to a container.
        /// </summary>
        private NoClickThroughEntry CreateTextEntry(string text)
        {
            NoClickThroughEntry entry =
                new NoClickThroughEntry()
                {
                    Text = text,
                    HasFrame = true
                };
            css.ThemeWidget(entry, "entry");
            disposables.Add(entry);
            return entry;
        }
        /// <summary>
        /// Builds the left-hand label cell. The label wraps inside a box with a 140-pixel width
        /// request and is top-left aligned so it lines up with the first row of a taller control.
        /// </summary>
        private FixedBox CreateLabelEntryBox(string text, bool requiredForUpload = false)
        {
            Label label =
                new Label()
                {
                    Halign = Align.Start,
                    Valign = Align.Start,
                    Yalign = 0,
                    Xalign = 0,
                    MarginTop = 5,
                    Wrap = true
                };
            css.ThemeWidget(label, "velbebex_medium_font_size");
            // Localize returns a disposable that is kept with the others, so its hold on the label
            // ends when the view is disposed.
            disposables.Add(label.Localize(text));
            if(requiredForUploadMarkerVisible && requiredForUpload)
            {
                // The marker text is appended to the localized label, for example "Engine
                // capacity" followed by the marker string.
                label.LabelProp += localizer.GetString("LoadAndSave.ValidationMarker"); 
            }
            FixedBox holder =
                new FixedBox(true, true)
                {
                    Halign = Align.Start,
                    Valign = Align.Fill,
                    Vexpand = true,
                    WidthRequest = 140
                };
            disposables.Add(holder);
            holder.Add(label);
            return holder;
        }
        /// <summary>
        /// Puts the label in column 0 and the control in column 1. The control spans the given
        /// number of rows while the label takes one, so a two-row selector sits beside a single
        /// label cell.
        /// </summary>
        private Grid CreateLabelEntryGrid(string text, Widget? widget, int rows, bool requiredForUpload = false)
        {
            Grid grid =
                new Grid()
                {
                    Valign = Align.Start
                };
            
            grid.Attach(CreateLabelEntryBox(text, requiredForUpload), left: 0, top: 0, width: 1, height: 1);

            grid.Attach(widget, left: 1, top: 0, width: 1, height: rows);

            disposables.Add(grid);
            return grid;
        }
        
        /// <summary>
        /// Gives a control a fixed 192-pixel width and a height of 22 pixels per row, with no
        /// expansion; a null widget is ignored.
        /// </summary>
        private void OnlyWidthHeightAlign(Widget? widget, int rows)
        {
            if (widget is null)
            {
                return;
            }
            widget.HeightRequest = 22 * rows;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.Start;
            widget.Vexpand = false; 
            widget.Hexpand = false;
            return;
        }
        
        /// <summary>
        /// Overload for auto-complete list boxes; they always get one row's height of 22 pixels.
        /// </summary>
        private void OnlyWidthHeightAlign(AutoCompleteListBox? widget)
        {
            if (widget is null)
            {
                return;
            }
            widget.HeightRequest = 22;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.Start;
            widget.Vexpand = false;
            widget.Hexpand = false;
            return;
        }

        /// <summary>
        /// On managed disposal, releases every collected widget and subscription, then detaches the
        /// two entry Changed handlers before GTK disposes the grid itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
                engineCodeEntry.Changed -= ProcessEngineCodeEntryValueChanged;
                ecuModelEntry.Changed -= ProcessEcuModelEntryValueChanged;
            }
            base.Dispose(disposing);
        }
    }
}
