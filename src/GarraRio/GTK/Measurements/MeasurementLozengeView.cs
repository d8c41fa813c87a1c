/*
 * Builds a GTK tile for one measurement with three alternative sections: a compact header line, a
 * complex info row (picture, name, value, pass/fail counters and statistics) and a large
 * value/name display. Only the section matching the view model's LozengeStyle stays visible, and
 * the tile is resized to match. The constructor builds every widget, themes them through one
 * ThemeCssProvider whose CSS inlines the view model's colors, attaches property bindings whose
 * handlers marshal updates onto the main thread, and then invalidates the view model. Clicking the
 * tile runs the indicate command and toggles a popover holding the located settings view, which
 * may also open by itself on the first draw. Every widget, binding and event subscription is
 * registered in one CompositeDisposable, which Dispose releases after hiding the popover.
 */
using System;
using System.Collections.Generic;
using Gtk;
using GarraRio.GTK.Helpers.Extensions;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.ViewModels.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.GTK;
using GarraRioViews;

namespace GarraRio.GTK.Measurements
{
    /// <summary>
    /// Overrides the base widget's size queries and Disposing event. The three public statics are
    /// the values GetHeightOfView returns, and since they are writable, changing one affects every
    /// tile sized after the change.
    /// </summary>
    public class MeasurementLozengeView : MeasurementBaseLozengeWidget
    {
        public static int HeightOfViewCompact = 31;
        public static int HeightOfViewDetailed = 70;
        public static int HeightOfViewLarge = 113;
        #region fields
        /// <summary>
        /// Resolved in the field initializer, which runs before the constructor body, so it is
        /// ready before any binding handler can run.
        /// </summary>
        private readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        /// <summary>
        /// Owns every widget, binding and event removal created by this view, so one Dispose call
        /// releases them all.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Handed to GtkHelpers.GenerateGridCellBox for the three bordered top-level cells of the
        /// info row.
        /// </summary>
        private readonly List<VBox> _boxesWithBorder = new List<VBox>();
        /// <summary>
        /// Handed to GtkHelpers.GenerateGridCellBox for each of the ten label and value cells of
        /// the statistics block.
        /// </summary>
        private readonly List<VBox> _boxesWithBorderExceptLeftest = new List<VBox>();
        private readonly List<VBox> _boxesWithBorderRight = new List<VBox>();

        /// <summary>
        /// The settings view located for ViewModel.EditSettingsViewModel; it lives inside the
        /// popover, not in the tile itself.
        /// </summary>
        private Widget _editSettingsView;
        private readonly IViewLocator _viewLocator;

        /// <summary>
        /// Wraps the clickable tile body and supplies the delete button; its HeightRequest and
        /// WidthRequest set the tile's outer size for each style.
        /// </summary>
        private UpDownGroup _upDownGroup;

        /// <summary>
        /// Receives the clicks and state changes for the whole tile body.
        /// </summary>
        private EventBox _measurementBox;
        private FixedSizedTextBox? _measurementName;
        private Gtk.Label _measurementName1;
        private ThemeCssProvider _themeProvider;
        private readonly MeasurementLozengeViewModel ViewModel;
        private Gtk.Image _deleteImage;
        private Gtk.Image _nameImage;
        private Gtk.Label _nameText;
        private Gtk.Label _unitText1;
        private Gtk.Label _failuresLabel;
        private Gtk.Label _failCountValue;
        private Gtk.Label _passesLabel;
        private Gtk.Label _passCountValue;
        private Gtk.Label _minLabel;
        private Gtk.Label _minValue;
        private Gtk.Label _maxLabel;
        private Gtk.Label _maxValue;
        private Gtk.Label _sdLabel;
        private Gtk.Label _sdValue;
        private Gtk.Label _meanLabel;
        private Gtk.Label _meanValue;
        private Gtk.Label _counterLabel;
        private Gtk.Label _counterValue;
        private Grid _counterValueSettings;
        /// <summary>
        /// Static and shared by all tiles; used for the runtime name lookup in
        /// OnMeasurementNameChanged.
        /// </summary>
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private HBox _headerDetailedGrid;
        private Grid _infoDetailedGrid;
        private Grid _statDetailedGrid;
        private LozengeImage _measurementNameImage;
        private LozengeImage _settingsDetailedImage;
        private ThemedImage _alarmLimitsImage;
        private LozengeImage _settingsStatDetailedImage;
        private FixedSizedTextBox? _detailedMeasurementValue;
        private FixedSizedTextBox? _detailedMeasurementName;
        private FixedSizedTextBox? _largeMeasurementName;
        private Label _detailedMeasurementSmallName;
        private Label _detailedMeasurementSmallValue;
        /// <summary>
        /// Copied from ShouldAutoPop at the end of InitializeComponent and cleared by the first
        /// draw that opens the popover, so the popover opens by itself at most once.
        /// </summary>
        private bool viewshouldShowOnStart;
        /// <summary>
        /// Outer box whose crv_border_on or crv_border_off class shows whether the measurement is
        /// indicated.
        /// </summary>
        HBox lozengeContainer;
        /// <summary>
        /// Popover anchored to this view; its Visible flag decides whether Toggle opens or closes
        /// it.
        /// </summary>
        private MeasurementLozengePopover editSettingsGenerationBox;
        private Grid editSettingsGenerationParentBox;

        /// <summary>
        /// Raised with null event args when the view model reports that it is disposing.
        /// </summary>
        public override event EventHandler Disposing;
        #endregion

        #region constructor
        /// <summary>
        /// The order matters. Widgets must exist before bindings attach to them, and the view model
        /// is invalidated only after every binding is in place, so any notifications it raises
        /// reach the handlers.
        /// </summary>
        public MeasurementLozengeView(MeasurementLozengeViewModel vm)
        {
            ViewModel = vm;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            InitializeComponent();
            InitializeBindings();
            ViewModel.Invalidate();

            // The matching removal is registered for Dispose. The handler watches for the first
            // draw so it can auto-open the popover.
            Drawn += OnBeingDrawn;
            _compositeDisposable.Add(Disposable.Create(RemoveEventHandler_Drawn));
        }
        #endregion

        /// <summary>
        /// Asks the view locator for a view matching the runtime type of EditSettingsViewModel,
        /// puts it in a one-cell grid, and makes that grid the child of a popover positioned below
        /// the tile. Both the view and the popover are disposed with the tile. This runs inside
        /// InitializeComponent, so editSettingsGenerationBox exists before Toggle or OnBeingDrawn
        /// can use it.
        /// </summary>
        void CreateSettingsView()
        {
            _editSettingsView = _viewLocator.CreateView(ViewModel.EditSettingsViewModel.GetType(), ViewModel.EditSettingsViewModel) as Widget;
            _compositeDisposable.Add(_editSettingsView);

            editSettingsGenerationParentBox = new Grid
            {
                ColumnHomogeneous = false,
                RowHomogeneous = false,
            };
            editSettingsGenerationParentBox.Attach(_editSettingsView, 0, 0, 1, 1);
            editSettingsGenerationBox = new MeasurementLozengePopover(this)
            {
                Position = PositionType.Bottom,
                Child = editSettingsGenerationParentBox

            };
            _compositeDisposable.Add(editSettingsGenerationBox);
        }

        /// <summary>
        /// The event args are not inspected, so releasing any mouse button on the tile body toggles
        /// the popover.
        /// </summary>
        void ToggleSettingsGenerationBoxHandler(object source, ButtonReleaseEventArgs args)
        {
            Toggle();
        }

        /// <summary>
        /// The indicate command runs on every toggle, whether the popover is opening or closing.
        /// The null-conditional calls make a missing view model or command a no-op; the popover is
        /// then shown if hidden, or hidden if shown.
        /// </summary>
        public void Toggle()
        {
            ViewModel?.IndicateCommand?.Execute(null);
            if (editSettingsGenerationBox.Visible)
            {
                CloseSetts();
            }
            else
            {
                OpenSetts();
            }
        }

        void OpenSetts()
        {
            editSettingsGenerationBox.ShowAll();
        }

        void CloseSetts()
        {
            editSettingsGenerationBox.Hide();
        }

        #region virtual stuff

        #region lozenge initial setup

        /// <summary>
        /// Puts the body from CreateComplexGridElement inside an UpDownGroup whose up button
        /// becomes the delete button. The group starts at 335 by 70 px (the Complex height) until
        /// ConfigureLozengeView resizes it. Each event subscription is paired with a disposable
        /// that removes it. InitializeStyles must run before the ThemeWidget calls, because its
        /// first call creates _themeProvider. The popover is built after theming. ShowAll then
        /// reveals every section until ConfigureLozengeView hides the unused ones, and
        /// ShouldAutoPop is latched last.
        /// </summary>
        void InitializeComponent()
        {
            Widget complexGridElement = CreateComplexGridElement();

            _measurementBox = new EventBox()
            {
                Margin = 0,
                Accessible = {Name = ViewModel.ChannelAndRulerViewName + ViewModel.MeasurementName + "MeasurementDetailView"},
                Valign = Align.Fill,
                Halign = Align.Fill,
            };
            _measurementBox.Add(complexGridElement);
            _deleteImage = new ThemedImage("IconsImages.Measurements_Delete_alpha_48x64", true, 12, 16);
            {
                _upDownGroup = new UpDownGroup(_measurementBox, true, false, 25, false, false, null, null)
                {
                    Accessible = { Name = ViewModel.MeasurementName + "HBox" }
                };
                _upDownGroup.UpButton.Accessible.Name = "DeleteMeasurement" + ViewModel.MeasurementName + "Button";
                _upDownGroup.UpButton.Image = _deleteImage;
                _upDownGroup.UseScrollEvent = false;
                _upDownGroup.WidthRequest = 335;
                _upDownGroup.HeightRequest = GetHeightOfView(ValueLozengeStyle.Complex);
                _upDownGroup.BorderWidth = 0;
            }

            _compositeDisposable.Add(_deleteImage);
            _compositeDisposable.Add(_upDownGroup);

            lozengeContainer = new HBox { Child = _upDownGroup };

            Add(lozengeContainer);

            _measurementBox.StateChanged += SelectLozengeStyle;
            _compositeDisposable.Add(Disposable.Create(RemoveEventHandler_StateChanged));
            _measurementBox.ButtonReleaseEvent += ToggleSettingsGenerationBoxHandler;
            _compositeDisposable.Add(Disposable.Create(RemoveEventHandler_ButtonReleaseEvent));
            _upDownGroup.LozengeHover += OnLozengeHover;
            _compositeDisposable.Add(Disposable.Create(RemoveEventHandler_LozengeHover));


            InitializeStyles();

            // setup styles of lozenge
            _themeProvider.ThemeWidget(_measurementName, "crv_channel_color", false);
            _themeProvider.ThemeWidget(_detailedMeasurementName, "crv_channel_color", false);
            {
                var styles = new[] { "crv_measurement_color", "velbebex_large_font_size" };
                _themeProvider.ThemeWidget(_measurementName1, styles, false);
            }
            {
                var styles = new[] { "crv_measurement_color", "velbebex_large_font_size" };
                _themeProvider.ThemeWidget(_detailedMeasurementSmallValue, styles, false);
            }
            {
                var styles = new[] { "crv_channel_color" };
                _themeProvider.ThemeWidget(_detailedMeasurementValue, styles, false);
            }
            {
                var styles = new[] { "crv_measurement_color", "crv_large_text" };
                _themeProvider.ThemeWidget(_detailedMeasurementSmallName, styles, false);
            }
            //stats 
            {
                var styles = new[] { "crv_small_text" };
                _themeProvider.ThemeWidget(_minLabel, styles, false);
                _themeProvider.ThemeWidget(_minValue, styles, false);
                _themeProvider.ThemeWidget(_maxLabel, styles, false);
                _themeProvider.ThemeWidget(_maxValue, styles, false);
                _themeProvider.ThemeWidget(_sdLabel, styles, false);
                _themeProvider.ThemeWidget(_sdValue, styles, false);
                _themeProvider.ThemeWidget(_meanLabel, styles, false);
                _themeProvider.ThemeWidget(_meanValue, styles, false);
                _themeProvider.ThemeWidget(_counterLabel, styles, false);
                _themeProvider.ThemeWidget(_counterValue, styles, false);
            }
            _themeProvider.ThemeWidget(_failCountValue, "small_pass_fail_text", false);
            _themeProvider.ThemeWidget(_failuresLabel, "small_pass_fail_text", false);
            _themeProvider.ThemeWidget(_passCountValue, "small_pass_fail_text", false);
            _themeProvider.ThemeWidget(_passesLabel, "small_pass_fail_text", false);
            {
                _themeProvider.ThemeWidget(_nameText, "velbebex_extra_small_font_size", false);
            }
            _themeProvider.ThemeWidget(lozengeContainer, "crv_border_off", false);
            _compositeDisposable.Add(_themeProvider);
            CreateSettingsView();
            ShowAll();
            viewshouldShowOnStart = ViewModel.ShouldAutoPop;


        }

        /// <summary>
        /// Only the Prelight bit is tested. Flags of Prelight plus Focused give Prelight, while
        /// Active alone or no flags give Normal, so hovering never produces the Active or Disabled
        /// icon states.
        /// </summary>
        void OnLozengeHover(StateFlags flags)
        {
            var flag = (flags & StateFlags.Prelight) == StateFlags.Prelight;
            var state = flag ? StateType.Prelight : StateType.Normal;
            MeasurementLozengeStateChanged(state);
        }
        /// <summary>
        /// Ignores the event args and reads the box's current State instead.
        /// </summary>
        private void SelectLozengeStyle(object send, StateChangedArgs arg)
        {
            MeasurementLozengeStateChanged(_measurementBox.State);
        }

        /// <summary>
        /// Keeps the three cog images in step with the tile state by mapping GTK's StateType to
        /// ThemedIconState; Insensitive becomes Disabled.
        /// </summary>
        private void MeasurementLozengeStateChanged(StateType state)
        {
            switch (state)
            {
                case StateType.Normal:
                    _measurementNameImage.CurrentState = ThemedIconState.Normal;
                    _settingsDetailedImage.CurrentState = ThemedIconState.Normal;
                    _settingsStatDetailedImage.CurrentState = ThemedIconState.Normal;
                    break;
                case StateType.Active:
                    _measurementNameImage.CurrentState = ThemedIconState.Active;
                    _settingsDetailedImage.CurrentState = ThemedIconState.Active;
                    _settingsStatDetailedImage.CurrentState = ThemedIconState.Active;
                    break;
                case StateType.Prelight:
                    _measurementNameImage.CurrentState = ThemedIconState.Prelight;
                    _settingsDetailedImage.CurrentState = ThemedIconState.Prelight;
                    _settingsStatDetailedImage.CurrentState = ThemedIconState.Prelight;
                    break;
                case StateType.Insensitive:
                    _measurementNameImage.CurrentState = ThemedIconState.Disabled;
                    _settingsDetailedImage.CurrentState = ThemedIconState.Disabled;
                    _settingsStatDetailedImage.CurrentState = ThemedIconState.Disabled;
                    break;
                // Selected, and any state not listed, leave the icons as they were.
                case StateType.Selected:
                default:
                    break;
            }
        }

        public bool Equals(MeasurementLozengeViewModel otherVm)
        {
            // A null argument returns false without a call; otherwise the comparison is the other
            // view model's Equals, with this view's model as the argument.
            return otherVm != null && otherVm.Equals(ViewModel);
        }
        #endregion
        #region lozenge creation

        /// <summary>
        /// All three sections are built up front, so a style change only alters visibility and
        /// never rebuilds widgets.
        /// </summary>
        Widget CreateComplexGridElement()
        {
            VBox container = new VBox(false, 0) { Vexpand = true };

            // Kept in fields so ConfigureLozengeView can show and hide each section.
            _headerDetailedGrid = CreateHeaderDetailsLine();
            _infoDetailedGrid = CreateInfoView();
            _statDetailedGrid = CreateStatisticsView();

            container.PackStart(_headerDetailedGrid, true, false, 0);
            container.PackStart(_statDetailedGrid, true, false, 0);

            // Packed from the end with expand and fill, so the info row takes whatever vertical
            // space the other two leave.
            container.PackEnd(_infoDetailedGrid, true, true, 0);
            return container;
        }

        /// <summary>
        /// Builds the Compact line: name on the left, then the localized caption and a cog, with
        /// the current value at the far right.
        /// </summary>
        private HBox CreateHeaderDetailsLine()
        {
            var container = new HBox { HeightRequest = 28 };
            // MaxWidth 40 plus MarginLeft 5 equals the 45 px box this sits in; the middle of a
            // longer name is ellipsized.
            _measurementName = new FixedSizedTextBox()
            {
                Hexpand = true,
                Vexpand = false,
                Valign = Align.Center,
                Halign = Align.Center,

                Yalign = 0.5f,
                MaxWidth = 40,
                HeightRequest = 28,
                MarginLeft = 5,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
            };
            _compositeDisposable.Add(_measurementName);

            HBox box = new HBox
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Start,
                Halign = Align.Start,
                WidthRequest = 45,
            };
            box.PackStart(_measurementName, false, false, 0);

            // Localized from the measurement name in InitializeBindings, and wraps after 25
            // characters.
            _unitText1 = new Gtk.Label("")
            {
                Valign = Align.Center,
                Halign = Align.Start,
                MarginLeft = 5,
                HeightRequest = 28,
                LineWrap = true,
                MaxWidthChars = 25,
                Xalign = Helpers.XAlign.Left,
            };
            _compositeDisposable.Add(_unitText1);

            // One of the three cog images whose state follows hover and state changes.
            _measurementNameImage = new LozengeImage("IconsImages.MeasurementsCog_64x64",false,16,16)
            {
                Valign = Align.Center,
                Halign = Align.Start,
            };
            _compositeDisposable.Add(_measurementNameImage);

            _measurementName1 = new Gtk.Label("")
            {
                Valign = Align.Start,
                Halign = Align.Center,
                MarginRight = 5,
                HeightRequest = 28,
            };

            container.PackStart(box, false, false, 0);
            container.PackStart(_unitText1, false, false, 0);
            // GTK box padding is added on both sides of the child, so the cog gets 15 px of space
            // on each side.
            container.PackStart(_measurementNameImage, false, false, 15);
            // PackEnd puts the value at the right end of the line.
            container.PackEnd(_measurementName1, false, false, 0);
            return container;
        }

        /// <summary>
        /// Builds the Complex row. Column 0 holds the measurement picture and caption; column 1
        /// (spanning two) holds the name, value and pass/fail counters; column 2 holds the settings
        /// cog above the alarm icon; column 3 holds the statistics block. The cells are 54, 125, 64
        /// and 140 px wide.
        /// </summary>
        private Grid CreateInfoView()
        {
            Grid container = new Grid
            {
                Name = ViewModel.MeasurementName + "_DetailsContent",
                Valign = Align.Fill,
                Halign = Align.Fill,
                HeightRequest = 32,
                MarginTop = 4,
            };
            //Name
            _detailedMeasurementName = new FixedSizedTextBox()
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Center,
                Halign = Align.Start,
                Yalign = 0.0f,
                MaxWidth = 140,
                HeightRequest = 28,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
            };
            _compositeDisposable.Add(_detailedMeasurementName);

            //Value 
            _detailedMeasurementSmallValue = new Gtk.Label("")
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 28,
            };

            // Each of the four counter labels takes its height from the extra-small font size,
            // cast to int. A 5 px margin after each caption and 12 px after each number separate
            // the failures pair from the passes pair.
            _failuresLabel = new Gtk.Label("")
            {
                Valign = Align.Center,
                Halign = Align.Start,
                HeightRequest = (int)FontSizeVariables.ExtraSmallFontSize,
                MarginRight = 5,
            };
            _failCountValue = new Gtk.Label("")
            {
                Valign = Align.Center,
                Halign = Align.Start,
                HeightRequest = (int)FontSizeVariables.ExtraSmallFontSize,
                MarginRight = 12,
            };
            _passesLabel = new Gtk.Label("")
            {
                Valign = Align.Center,
                Halign = Align.Start,
                HeightRequest = (int)FontSizeVariables.ExtraSmallFontSize,
                MarginRight = 5,
            };
            _passCountValue = new Gtk.Label("")
            {
                Valign = Align.Center,
                Halign = Align.Center,
                HeightRequest = (int)FontSizeVariables.ExtraSmallFontSize,
                MarginRight = 12,
            };

            _compositeDisposable.Add(_failuresLabel);
            _compositeDisposable.Add(_failCountValue);
            _compositeDisposable.Add(_passesLabel);
            _compositeDisposable.Add(_passCountValue);
            // Initial visibility comes from FailureLimitsEnabled; OnFailureLimitsChanged updates
            // ChildVisible later.
            _counterValueSettings = new Grid
            {
                Halign = Align.Fill,
                ChildVisible = ViewModel.FailureLimitsEnabled,
            };
            // Failures caption, fail count, passes caption and pass count sit in columns 0 to 3 of
            // a single row.
            _counterValueSettings.Attach(_failuresLabel, 0, 0, 1, 1);
            _counterValueSettings.Attach(_failCountValue, 1, 0, 1, 1);
            _counterValueSettings.Attach(_passesLabel, 2, 0, 1, 1);
            _counterValueSettings.Attach(_passCountValue, 3, 0, 1, 1);

            // Name and value stack from the top of the 170 px column, and the counters from the
            // bottom.
            VBox box = new VBox
            {
                WidthRequest = 170,
            };
            box.PackStart(_detailedMeasurementName, false, false, 0);
            box.PackStart(_detailedMeasurementSmallValue, false, false, 0);
            box.PackEnd(_counterValueSettings, false, false, 0);

            // The same size is used for the cog and the alarm icon, so both are 16 px square.
            int lozengeDetailStatsCogSize = 16;
            _settingsDetailedImage = new LozengeImage("IconsImages.MeasurementsCog_64x64",false,lozengeDetailStatsCogSize, lozengeDetailStatsCogSize)
            {
                Valign = Align.Start,
                Halign = Align.End,
                MarginTop = 2,
                MarginRight = 8,
            };
            _compositeDisposable.Add(_settingsDetailedImage);

            // Given a fixed red color. HasFailedChanged shows it only while the view model reports
            // a failure.
            _alarmLimitsImage = new ThemedImage("IconsImages.MeasurementsAlarmLimit_64x64", false, lozengeDetailStatsCogSize, lozengeDetailStatsCogSize)
            {
                Valign = Align.Center,
                Halign = Align.End,
                MarginTop = 8,
                MarginBottom = 8,
                MarginRight = 8,
                PredeterminedColor = Color.Red
            };
            _compositeDisposable.Add(_alarmLimitsImage);


            // A single 64 px column with the cog in row 0 and the alarm icon in row 1.
            Grid settingsGrid = new Grid()
            {
                Valign = Align.Fill,
                Halign = Align.End,
            };
            settingsGrid.Attach(GtkHelpers.GenerateGridCellBox(_settingsDetailedImage, 64), 0, 0, 1, 1);
            settingsGrid.Attach(GtkHelpers.GenerateGridCellBox(_alarmLimitsImage, 64), 0, 1, 1, 1);

            Widget imageContainer = CreateImageContainer();
            // 85 + 55 = 140, the width of the cell this block is placed in below.
            Widget cellContainer = CreateStatisticsCellContainer(85, 55);

            // The picture, name/value and statistics cells register in _boxesWithBorder; the
            // settings cell does not.
            container.Attach(GtkHelpers.GenerateGridCellBox(imageContainer, 54, 0, _boxesWithBorder), 0, 0, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(box, 125, 0, _boxesWithBorder), 1, 0, 2, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(settingsGrid, 64), 2, 0, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(cellContainer, 140, 0, _boxesWithBorder), 3, 0, 1, 1);
            return container;
        }

        /// <summary>
        /// Frames the measurement picture and its localized caption in a five-row grid, padded by
        /// small spacer Layouts at the top-left and bottom-right corners.
        /// </summary>
        private Widget CreateImageContainer()
        {
            Grid container = new()
            {
                Name = ViewModel.MeasurementName + "_ImageAndNameContent",
                Valign = Align.Fill,
                Halign = Align.Fill,
            };
            _nameImage = new Gtk.Image() { WidthRequest = 54 };
            // Shows "empty" until InitializeBindings localizes it; word-and-character wrapping
            // lets long captions break inside words.
            _nameText = new Label("empty") { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
            _compositeDisposable.Add(_nameText);
            // Width of the side spacers in columns 1 and 3.
            int borderSize = 3;
            Layout corner = new Layout(null, null) { Name = "TL", WidthRequest = 2, HeightRequest = 2 };
            _compositeDisposable.Add(corner);
            Layout corner2 = new Layout(null, null) { Name = "InnerAdj", WidthRequest = borderSize, HeightRequest = 2 };
            _compositeDisposable.Add(corner2);
            Layout corner3 = new Layout(null, null) { Name = "BR", WidthRequest = 2, HeightRequest = 2 };
            _compositeDisposable.Add(corner3);
            Layout corner4 = new Layout(null, null) { Name = "InnerAdj", WidthRequest = borderSize, HeightRequest = 2 };
            _compositeDisposable.Add(corner4);

            _nameImage.Valign = Align.Center;
            _nameImage.Halign = Align.Center;

            _nameText.Halign = Align.Center;
            // 54 + 3 + 3 = 60 px: the picture width plus one spacer on each side, matching the
            // three columns the caption spans in row 3.
            _nameText.WidthRequest = 54 + borderSize + borderSize;

            Layout textLayout = GtkHelpers.AddToLayout(_nameText, _nameText.WidthRequest, false, 24);


            // row 0
            container.Attach(corner, 0, 0, 1, 1);
            container.Attach(corner2, 1, 0, 1, 1);

            // row 1

            container.Attach(_nameImage, 2, 1, 1, 1);

            // row 2

            Layout hSep = new Layout(null, null) { Name = "VerSep", WidthRequest = 54, HeightRequest = 2 };
            _compositeDisposable.Add(hSep);
            // The 54 px separator lies directly under the picture, in column 2, row 2.
            container.AttachNextTo(hSep, _nameImage, PositionType.Bottom, 1, 1);

            // row 3
            container.Attach(textLayout, 1, 3, 3, 1);

            // row 4

            container.Attach(corner4, 3, 4, 1, 1);
            // corner4 and corner3 sit at the bottom right in columns 3 and 4, mirroring corner and
            // corner2 at the top left.
            container.Attach(corner3, 4, 4, 1, 1);

            // Lets the picture grid take extra horizontal space in its cell.
            container.Hexpand = true;


            return container;
        }

        /// <summary>
        /// Five rows (min, max, mean, sd, count), each a label in a box firstRowWidth wide and a
        /// value in a box secondRowWidth wide. The caller passes 85 and 55, which fit the labels
        /// (up to "Capture counter") and values with their units in the 140 px cell it reserves.
        /// </summary>
        Widget CreateStatisticsCellContainer(int firstRowWidth, int secondRowWidth)
        {
            // HeightRequest 12 is only a minimum; the five rows set the real height.
            Grid container = new Grid
            {
                Name = ViewModel.MeasurementName + "_DetailsStatsContent",
                Valign = Align.Fill,
                Halign = Align.Fill,
                HeightRequest = 12,
            };

            // All start empty. The captions are localized in InitializeBindings, and the values
            // arrive through the view model handlers.
            _minLabel = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _minValue = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _maxLabel = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _maxValue = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _sdLabel = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _sdValue = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _meanLabel = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _meanValue = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _counterLabel = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };
            _counterValue = new Gtk.Label("") { Valign = Align.Center, Halign = Align.Start };

            _compositeDisposable.Add(_minLabel);
            _compositeDisposable.Add(_minValue);
            _compositeDisposable.Add(_maxLabel);
            _compositeDisposable.Add(_maxValue);
            _compositeDisposable.Add(_sdLabel);
            _compositeDisposable.Add(_sdValue);
            _compositeDisposable.Add(_meanLabel);
            _compositeDisposable.Add(_meanValue);
            _compositeDisposable.Add(_counterLabel);
            _compositeDisposable.Add(_counterValue);

            // The same list is passed for each of the ten cell boxes.
            container.Attach(GtkHelpers.GenerateGridCellBox(_minLabel, firstRowWidth, 0, _boxesWithBorderExceptLeftest), 0, 0, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(_minValue, secondRowWidth, 0, _boxesWithBorderExceptLeftest), 1, 0, 1, 1);

            container.Attach(GtkHelpers.GenerateGridCellBox(_maxLabel, firstRowWidth, 0, _boxesWithBorderExceptLeftest), 0, 1, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(_maxValue, secondRowWidth, 0, _boxesWithBorderExceptLeftest), 1, 1, 1, 1);

            container.Attach(GtkHelpers.GenerateGridCellBox(_meanLabel, firstRowWidth, 0, _boxesWithBorderExceptLeftest), 0, 2, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(_meanValue, secondRowWidth, 0, _boxesWithBorderExceptLeftest), 1, 2, 1, 1);

            container.Attach(GtkHelpers.GenerateGridCellBox(_sdLabel, firstRowWidth, 0, _boxesWithBorderExceptLeftest), 0, 3, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(_sdValue, secondRowWidth, 0, _boxesWithBorderExceptLeftest), 1, 3, 1, 1);

            container.Attach(GtkHelpers.GenerateGridCellBox(_counterLabel, firstRowWidth, 0, _boxesWithBorderExceptLeftest), 0, 4, 1, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(_counterValue, secondRowWidth, 0, _boxesWithBorderExceptLeftest), 1, 4, 1, 1);
            return container;
        }

        /// <summary>
        /// Builds the Large section: the channel name on a big top line above the localized
        /// measurement name, with the cog and a right-aligned copy of the value in the second
        /// column.
        /// </summary>
        private Grid CreateStatisticsView()
        {
            // ColumnHomogeneous gives both columns the same width.
            Grid container = new Grid()
            {
                Halign = Align.Start,
                HeightRequest = 112,
                ColumnHomogeneous = true
            };
            // Unlike _largeMeasurementName, this box sets a minimum font size and middle
            // ellipsizing; the name box below leaves CropText off.
            _detailedMeasurementValue = new FixedSizedTextBox()
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Center,
                Halign = Align.Start,
                Yalign = 0.3f,
                MaxWidth = 300,
                HeightRequest = 56,
                MaxFontSize = FontSizeVariables.MeasurementLargeFontSize,
                MinFontSize = FontSizeVariables.MeasurementLargeMinSizeFontSize,
                CropText = true,
                Ellipsize = Pango.EllipsizeMode.Middle,
            };
            _compositeDisposable.Add(_detailedMeasurementValue);
            // Each text box sits in a 300 px Layout, which becomes the width of its grid cell.
            Layout desiredLayout = GtkHelpers.AddToLayout(_detailedMeasurementValue, 300, false, -1);
            // Two 56 px rows make up the 112 px the grid requests. Yalign 0.3 for the upper text
            // and 0.8 for this one push the two lines toward the top and bottom of their rows.
            _largeMeasurementName = new FixedSizedTextBox()
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Center,
                Halign = Align.Start,
                Yalign = 0.8f,
                MaxWidth = 300,
                HeightRequest = 56,
                MaxFontSize = FontSizeVariables.MeasurementLargeFontSize,
                CropText = false,
            };
            _compositeDisposable.Add(_largeMeasurementName);
            Layout originalLayout = GtkHelpers.AddToLayout(_largeMeasurementName, 300, false, -1);

            _settingsStatDetailedImage = new LozengeImage("IconsImages.MeasurementsCog_120x120",false, 30, 30)
            {
                Valign = Align.Start,
                Halign = Align.End,
                MarginTop = 4,
                MarginRight = 4,
            };
            _compositeDisposable.Add(_settingsStatDetailedImage);

            _detailedMeasurementSmallName = new Gtk.Label("")
            {
                Valign = Align.Fill,
                Halign = Align.End,
                MarginRight = 5,
                HeightRequest = 112,
                Xalign = Helpers.XAlign.Right,
                WidthRequest = 250,
            };
            int top = 0;
            // top is used as a row index, and bot as a column span, so both text rows cover
            // columns 0 and 1.
            int bot = 2;
            container.Attach(GtkHelpers.GenerateGridCellBox(desiredLayout, 300), 0, top, bot, 1);
            container.Attach(GtkHelpers.GenerateGridCellBox(originalLayout, 300), 0, 1, bot, 1);
            // The cog and the value label are both attached at column 1, spanning rows 0 and 1.
            container.Attach(GtkHelpers.GenerateGridCellBox(_settingsStatDetailedImage, 64), 1, 0, 1, 2);
            container.Attach(GtkHelpers.GenerateGridCellBox(_detailedMeasurementSmallName, 64), 1, top, 1, 2);

            return container;
        }


        #endregion


        #region styling

        /// <summary>
        /// Builds this tile's CSS with the view model's Color and FailureLimitColor inlined as CSS
        /// strings, so it must be rebuilt whenever either color changes; the double-brace tokens
        /// are passed to the provider unchanged. The first call creates _themeProvider, and later
        /// calls reload the CSS into that same instance, which is the one the widgets were themed
        /// through.
        /// </summary>
        private void InitializeStyles()
        {
            // gridBoxWithBorder draws only top and right borders, and notleftestGridBox also drops
            // the right one. crv_border_on and crv_border_off differ only in color, so switching
            // between them never changes the tile's size.
            var themeCSS = @"

.small_pass_fail_text {
  font-size: {{$xsmallFont}};
  color: {{MainWindowForegroundColor}};
}

.crv_channel_color,
.crv_channel_color:hover {
  color: " + ColorExtensions.ToCssString(ViewModel.Color) + @";
}

.crv_measurement_color,
.crv_measurement_color:hover {
  color: " + ColorExtensions.ToCssString(ViewModel.FailureLimitColor) + @";
}

.crv_small_text {
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{$xsmallFont}};
}

.gridBoxWithBorder {
  border-radius: {{$noneCornerRadius}};
  border: 1px solid {{MainWindowBorderColor}};
  border-bottom-width: 0px;
  border-left-width: 0px;
}

.notleftestGridBox {
  border-right-width: 0px;
}

.crv_normal_text {
  font-size: {{$largeFont}};
  font-stretch: ultra-condensed;
}

.crv_large_text {
  font-size: {{$measurementLargeFont}};
  font-stretch: ultra-condensed;
}

.crv_border_on {
  border-radius: {{$largeCornerRadius}};
  border-style: solid;
  border-width: 2px;
  border-color: {{ButtonSelectedBackgroundColor}};
}

.crv_border_off {
  border-radius: {{$largeCornerRadius}};
  border-style: solid;
  border-width: 2px;
  border-color: {{TransparentColor}};
}
";
            if (_themeProvider == null)
            {
                _themeProvider = new ThemeCssProvider(themeCSS, null);
            }
            else
            {
                _themeProvider.LoadCss(themeCSS);
            }
        }
        #endregion

        #region binding

        /// <summary>
        /// Each binding returns a disposable that is kept in _compositeDisposable, so disposing the
        /// view detaches them all. Captions use fixed resource keys, while the two name labels and
        /// the picture use keys built from MeasurementName as it is now.
        /// </summary>
        void InitializeBindings()
        {

            // For a measurement name X, the key is "Measurements.X"; the same key is used for the
            // image-cell caption on the next line.
            _compositeDisposable.Add(_unitText1.Localize("Measurements." + ViewModel.MeasurementName));
            _compositeDisposable.Add(_nameText.Localize("Measurements." + ViewModel.MeasurementName));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.MeasurementName, OnMeasurementNameChanged));

            // The up button of the UpDownGroup is the delete button, wired to DeleteCommand.
            _compositeDisposable.Add(_upDownGroup.UpButton.AttachObserver(ViewModel.DeleteCommand));

            // The key is "IconsImages.Measurements_" + name + "_alpha_216x136", drawn at 54 by 34,
            // which matches the 54 px picture cell.
            _compositeDisposable.Add(_nameImage.Localize("IconsImages.Measurements_"+ ViewModel.MeasurementName+ "_alpha_216x136", 54, 34));

            // The view model's disposing notification is forwarded as this view's Disposing event.
            _compositeDisposable.Add(ViewModel.WhenDisposing.Subscribe(OnViewModelDisposing));
            _compositeDisposable.Add(_minLabel.Localize("Measurements.Min"));
            _compositeDisposable.Add(_maxLabel.Localize("Measurements.Max"));
            _compositeDisposable.Add(_meanLabel.Localize("Measurements.Average"));
            _compositeDisposable.Add(_sdLabel.Localize("Measurements.sd"));
            _compositeDisposable.Add(_counterLabel.Localize("Measurements.CaptureCounter"));

            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.Value, OnMeasurementValueChanged));

            _compositeDisposable.Add(_failuresLabel.Localize("Measurements.FailuresLabel"));
            _compositeDisposable.Add(_passesLabel.Localize("Measurements.PassesLabel"));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.ChannelAndRulerViewName, OnChannelAndRulerViewNameChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.MinimumValue, OnMinimumValueChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.MaximumValue, OnMaximumValueChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.AverageValue, OnAverageValueChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.StandardDeviationValue, OnStandardDeviationChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.CountValue, OnCountValueChanged));

            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.FailCount, OnFailCountChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.PassCount, OnPassCountChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.FailureLimitsEnabled, OnFailureLimitsChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.HasFailed, HasFailedChanged));

            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.Color, OnColorChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.FailureLimitColor, OnFailureLimitColorChanged));
            // A style change resizes the tile and shows or hides sections through
            // ConfigureLozengeView.
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.LozengeStyle, OnMeasurementViewModelStyleChanged));
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.IsIndicated, OnIndicatedChanged));
        }

        /// <summary>
        /// Removes both border classes before adding one, so exactly one is present, whatever was
        /// there before.
        /// </summary>
        void OnIndicatedChanged(bool value)
        {
            lozengeContainer.StyleContext.SafeRemoveClasses("crv_border_on", "crv_border_off");
            lozengeContainer.StyleContext.AddClasses(value ? "crv_border_on" : "crv_border_off");
        }


        /// <summary>
        /// This handler and the ones below marshal onto the main thread through Synchronizer,
        /// because GTK widgets must be updated there, whatever thread raises the change.
        /// </summary>
        private void OnCountValueChanged(int value)
        {
            Synchronizer.InvokeOnMainThread(() => { _counterValue.Text = value.ToString(); });
        }

        private void OnStandardDeviationChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() => { _sdValue.Text = value; });
        }

        private void OnAverageValueChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() => { _meanValue.Text = value; });
        }

        private void OnPassCountChanged(int? value)
        {
            // A null count shows as an empty label, because a null int? returns an empty string
            // from ToString.
            Synchronizer.InvokeOnMainThread(() => { _passCountValue.Text = value.ToString(); });
        }

        private void OnFailCountChanged(int? value)
        {
            Synchronizer.InvokeOnMainThread(() => { _failCountValue.Text = value.ToString(); });
        }

        private void OnMaximumValueChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() => { _maxValue.Text = value; });
        }

        private void OnMinimumValueChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() => { _minValue.Text = value; });
        }

        /// <summary>
        /// Only the Large section's name follows later name changes. The captions and picture keyed
        /// by name were set once in InitializeBindings.
        /// </summary>
        private void OnMeasurementNameChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                _largeMeasurementName.ContentText = localizer.GetString("Measurements." + value);
            });
        }

        /// <summary>
        /// The same value string is written to the Compact header, the Complex info row and the
        /// Large section's right-hand label.
        /// </summary>
        private void OnMeasurementValueChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                _measurementName1.Text = value;
                _detailedMeasurementSmallValue.Text = value;
                _detailedMeasurementSmallName.Text = value;
            });
        }

        void OnViewModelDisposing(IDisposable obj)
        {
            // The disposable argument is ignored; subscribers receive this view as the sender and
            // null args.
            Disposing?.Invoke(this, null);
        }

        /// <summary>
        /// The channel-and-ruler name fills the Compact name, the Complex name and the Large
        /// section's top line.
        /// </summary>
        private void OnChannelAndRulerViewNameChanged(string value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {

                _measurementName.ContentText = value;
                _detailedMeasurementName.ContentText = value;
                _detailedMeasurementValue.ContentText = value;

            });

        }

        /// <summary>
        /// Either color change rebuilds the whole stylesheet, because both colors are inlined in
        /// it.
        /// </summary>
        private void OnColorChanged(Color value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                InitializeStyles();
            });
        }

        private void OnFailureLimitColorChanged(Color value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                InitializeStyles();
            });
        }

        private void OnMeasurementViewModelStyleChanged(ValueLozengeStyle value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                ConfigureLozengeView(value);
            });
        }

        /// <summary>
        /// Shows the red alarm icon while HasFailed is true and hides it otherwise.
        /// </summary>
        void HasFailedChanged(bool value)
        {
            Synchronizer.InvokeOnMainThread(() =>
            {
                ChangeDetailedImageType(value);
            });
        }

        void OnFailureLimitsChanged(bool value)
        {
            Synchronizer.InvokeOnMainThread(() =>
                ChangeDetailedStatVisibility(value)
            );
        }

        private void ChangeDetailedStatVisibility(bool value)
        {
            // Hides or reveals the whole pass/fail counter row.
            _counterValueSettings.ChildVisible = value;
        }

        void ChangeDetailedImageType(bool value)
        {
            if (value)
            {
                _alarmLimitsImage.Show();
            }
            else
            {
                _alarmLimitsImage.Hide();
            }
        }

        /// <summary>
        /// Leaves exactly one section visible: the header for Compact, the statistics grid for
        /// Large, and the info row for Complex or any other style. NoShowAll is first cleared on
        /// all three, so a section hidden by the previous style can be shown again. It is then set
        /// on the sections now hidden, so a ShowAll higher up does not reveal them.
        /// </summary>
        void ConfigureLozengeView(ValueLozengeStyle lozengeStyle)
        {
            _statDetailedGrid.NoShowAll = false;
            _headerDetailedGrid.NoShowAll = false;
            _infoDetailedGrid.NoShowAll = false;
            switch (lozengeStyle)
            {

                case ValueLozengeStyle.Compact:
                    _statDetailedGrid.NoShowAll = true;
                    _infoDetailedGrid.NoShowAll = true;
                    _statDetailedGrid.Hide();
                    _headerDetailedGrid.Show();
                    _infoDetailedGrid.Hide();
                    break;
                case ValueLozengeStyle.Large:
                    _headerDetailedGrid.NoShowAll = true;
                    _infoDetailedGrid.NoShowAll = true;
                    _headerDetailedGrid.Hide();
                    _infoDetailedGrid.Hide();
                    _statDetailedGrid.Show();
                    // Restores the name box width to 300 px, the width of the Layout it sits in.
                    _largeMeasurementName.MaxWidth = 300;
                    break;

                case ValueLozengeStyle.Complex:
                default:
                    _statDetailedGrid.NoShowAll = true;
                    _headerDetailedGrid.NoShowAll = true;
                    _statDetailedGrid.Hide();
                    _headerDetailedGrid.Hide();
                    _infoDetailedGrid.Show();
                    break;
            }
            // The size is set after the sections change, so the tile becomes Compact 31/360,
            // Complex 70/410 or Large 113/475.
            _upDownGroup.HeightRequest = GetHeightOfView(lozengeStyle);
            _upDownGroup.WidthRequest = GetWidthOfView(lozengeStyle);
        }
        #endregion

        #endregion

        /// <summary>
        /// Runs on every draw but acts only while the auto-pop flag is set. Clearing the flag
        /// afterwards stops later redraws from reopening a popover the user has closed.
        /// </summary>
        private void OnBeingDrawn(object sender, EventArgs args)
        {
            if (!viewshouldShowOnStart)
            {
                return;
            }

            OpenSetts();
            viewshouldShowOnStart = false;
        }

        /// <summary>
        /// This method and the three below are wrapped in Disposable.Create and run when
        /// _compositeDisposable is disposed.
        /// </summary>
        private void RemoveEventHandler_Drawn()
        {
            Drawn -= OnBeingDrawn;
        }

        private void RemoveEventHandler_StateChanged()
        {
            _measurementBox.StateChanged -= SelectLozengeStyle;
        }
        private void RemoveEventHandler_ButtonReleaseEvent()
        {
            _measurementBox.ButtonReleaseEvent -= ToggleSettingsGenerationBoxHandler;
        }

        private void RemoveEventHandler_LozengeHover()
        {
            _upDownGroup.LozengeHover -= OnLozengeHover;
        }

        /// <summary>
        /// Large gives 113 and Complex gives 70; Compact and any other style fall through to 31.
        /// The public statics are read at call time.
        /// </summary>
        public override int GetHeightOfView(ValueLozengeStyle lozengeStyle)
        {
            if (lozengeStyle == ValueLozengeStyle.Large)
            {
                return HeightOfViewLarge;
            }
            else if (lozengeStyle == ValueLozengeStyle.Complex)
            {
                return HeightOfViewDetailed;
            }

            return HeightOfViewCompact;
        }

        /// <summary>
        /// Compact is 360 px; Complex is 410 px, for its statistics; Large is 475 px.
        /// </summary>
        public override int GetWidthOfView(ValueLozengeStyle lozengeStyle)
        {
            if (lozengeStyle == ValueLozengeStyle.Large)
            {
                return 475;
            }

            // Any style other than Large or Complex, Compact included, gets 360.
            return lozengeStyle == ValueLozengeStyle.Complex ? 410 : 360;
        }

        public ScrolledWindow ScrolledParentContainer { get; set; }

        /// <summary>
        /// When disposing, the popover is hidden before the composite disposes it, together with
        /// every widget, binding and handler removal. base.Dispose runs last in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Resources are not accessible during finalization so make sure we're not using the finalizer
            if (disposing)
            {
                CloseSetts();
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
