/*
 * Shows the pass and fail tallies of one mask test as a GTK lozenge, one of three layouts chosen
 * by the view model's lozenge style. The constructor builds all three sections at once and themes
 * them through one CSS provider whose stylesheet carries the channel color. It then binds
 * view-model properties to handler methods. Each handler queues its widget update on the main
 * thread, and style changes show one section, hide the other two and resize the outer group.
 * Widgets, the CSS provider, localization bindings and subscriptions go into one
 * CompositeDisposable, released together when the view is disposed with disposing set.
 */
using Gtk;
using Pango;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Masks;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Measurements;
using GarraRioViews;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Text;

namespace GarraRio.GTK.Masks
{
  /// <summary>
  /// Lozenge widget bound to one MaskLozengeViewModel for its whole life. The view model is fixed
  /// at construction and read directly by the layout builders and the CSS generator.
  /// </summary>
  public class MaskLozengeView : MeasurementBaseLozengeWidget
  {
    /// <summary>
    /// Pixel heights returned by GetHeightOfView for each style. They are public and mutable and
    /// are read on every layout change, so a change applies from the next style update onward.
    /// </summary>
    public static int HeightOfViewCompact = 31;
    public static int HeightOfViewDetailed = 70;
    public static int HeightOfViewLarge = 113;

    /// <summary>
    /// This is resolved once, when the type is first used, so Localizer must be registered in
    /// VelbebexIoC before any lozenge is created.
    /// </summary>
    private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>()!;

    /// <summary>
    /// Raised from OnDisposing when the view model signals WhenDisposing, with this view as sender
    /// and null event arguments.
    /// </summary>
    public override event EventHandler? Disposing;

    /// <summary>
    /// Resolved in the constructor before any binding exists, because every property handler uses
    /// it to marshal work onto the main thread.
    /// </summary>
    private readonly ISynchronizer synchronizer;

    /// <summary>
    /// Owns everything whose lifetime matches the view: themed widgets, spacer layouts, the CSS
    /// provider, localization handles and view-model subscriptions. Dispose(true) releases them all
    /// at once.
    /// </summary>
    private readonly CompositeDisposable compositeDisposable = [];
    private UpDownGroup upDownGroup;

    private EventBox upButtonAndLabel;

    private FixedSizedTextBox compactChannelTextBox;
    private FixedSizedTextBox compactMaskNameTextBox;
    private Label measurementCounter_L;
    private Label measurementCounter_V;
    private Label measurementCounter1Label;
    private Label measurementCounter1Value;

    private FixedSizedTextBox textBoxWithContext;
    private FixedSizedTextBox labelMeasurementCounter2;
    private Label largeFailuresLabel;
    private Label largeFailuresValue;
    private Label largePassesLabel;
    private Label largePassesValue;

    private ThemeCssProvider cssProvider;

    private Label measurementStatus_Failure_L;
    private Label measurementStatus_Failure_V;
    private Label measurementStatus_Pass_L;
    private Label measurementStatus_Pass_V;
    /// <summary>
    /// Both lists are only passed to GtkHelpers.GenerateGridCellBox. vboxes receives the cells of
    /// the section built by CreateDetailsLarge, and vboxesShort receives the cells of the stats
    /// grid.
    /// </summary>
    private readonly List<VBox> vboxes = [];
    private readonly List<VBox> vboxesShort = [];
    private readonly MaskLozengeViewModel viewModel;
    private Image imgDelete;
    private Image img;
    private Label labelMeasurementImgName;
    private FixedSizedTextBox labelMeasurementCounter;
    private Label detailsStatus;
    private Label labelSecondMeasurementCounter;
    private Label labelSecondMeasurementStatus;
    private Label labelMeasurementStatus;
    private HBox detailsView;
    private Grid detailsLarge;
    private Grid detailsDetails;
    private Label labelFirstMeasurementStatus;
    private Label labelFirstMeasurementCounter;

    /// <summary>
    /// The order of these steps matters. InitializeLocalizations dereferences widgets and
    /// upDownGroup, which InitializeComponents creates, so it would fail on null fields if it ran
    /// first. The CSS built inside InitializeComponents reads viewModel.ChannelColor, so the view
    /// model must be assigned before that.
    /// </summary>
    public MaskLozengeView( MaskLozengeViewModel vm )
    {
      viewModel = vm;

      synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>()!;

      InitializeComponents();
      InitializeLocalizations();

      // Called only after the handlers are attached, so anything Invalidate raises reaches this
      // view's bindings and fills the labels.
      viewModel.Invalidate();
    }

    /// <summary>
    /// Builds the widget tree, wraps it in the UpDownGroup that carries the delete button, and
    /// themes the labels. Theming must come after CreateInnerView, because ThemeWidget is given the
    /// label fields that CreateInnerView assigns.
    /// </summary>
    private void InitializeComponents()
    {
      var innerView = CreateInnerView();

      upButtonAndLabel = new EventBox
      {
        Margin = 0,
        Valign = Align.Fill,
        Halign = Align.Fill,
      };
      upButtonAndLabel.Add( innerView );

      // A 12x16 delete icon used as the up button's image. It is added to compositeDisposable
      // below, so it is released with the view.
      imgDelete = new ThemedImage( "IconsImages.Measurements_Delete_alpha_48x64", true, 12, 16 );
      // The accessible name is built from the mask name. For a mask "M1", the group is named
      // "M1HBox" and its button "DeleteMeasurementM1Button".
      upDownGroup = new UpDownGroup( upButtonAndLabel, true, false, 25, false, false )
      {
        Accessible = { Name = viewModel.MaskName + "HBox" },
      };
      upDownGroup.UpButton.Accessible.Name = "DeleteMeasurement" + viewModel.MaskName + "Button";
      upDownGroup.UpButton.Image = imgDelete;
      upDownGroup.UseScrollEvent = false;
      upDownGroup.WidthRequest = 335;
      // Starts at the Detailed height of 70 with width 335. UpdateCalculatorView later replaces
      // both values with the ones for the current style.
      upDownGroup.HeightRequest = GetHeightOfView( ValueLozengeStyle.Detailed );

      upDownGroup.BorderWidth = 1;

      compositeDisposable.Add( imgDelete );
      compositeDisposable.Add( upDownGroup );

      Add( upDownGroup );

      // The stylesheet is built once here. Only the channel color is baked into it, so ReloadCss
      // regenerates it whenever the channel color changes.
      cssProvider = new ThemeCssProvider( CreateCssWithThemeColors(), null );
      compositeDisposable.Add( cssProvider );

      // Each ThemeWidget call binds a widget to one class of the generated stylesheet. A widget
      // added to the layout without a call here gets none of these colors or font sizes.
      cssProvider.ThemeWidget( labelMeasurementCounter, "crv_channel_color" );
      cssProvider.ThemeWidget( detailsStatus, "crv_small_text" );
      cssProvider.ThemeWidget( labelFirstMeasurementStatus, "crv_small_text" );
      cssProvider.ThemeWidget( labelSecondMeasurementCounter, "crv_small_text" );
      cssProvider.ThemeWidget( labelSecondMeasurementStatus, "crv_small_text" );
      cssProvider.ThemeWidget( labelFirstMeasurementCounter, "crv_small_text" );
      cssProvider.ThemeWidget( labelMeasurementStatus, "crv_small_text" );
      cssProvider.ThemeWidget( measurementStatus_Failure_L, "crv_result_label" );
      cssProvider.ThemeWidget( measurementStatus_Pass_L, "crv_result_label" );
      cssProvider.ThemeWidget( measurementStatus_Failure_V, "crv_result_value" );
      cssProvider.ThemeWidget( measurementStatus_Pass_V, "crv_result_value" );
      cssProvider.ThemeWidget( labelMeasurementImgName, "crv_small_text" );
      cssProvider.ThemeWidget( measurementCounter_L, "crv_measurement_color" );
      cssProvider.ThemeWidget( measurementCounter1Label, "crv_measurement_color" );
      cssProvider.ThemeWidget( measurementCounter_V, "crv_measurement_color_large_text" );
      cssProvider.ThemeWidget( measurementCounter1Value, "crv_measurement_color_large_text" );
      cssProvider.ThemeWidget( compactChannelTextBox, "crv_channel_color" );
      cssProvider.ThemeWidget( compactMaskNameTextBox, "crv_small_text" );
      cssProvider.ThemeWidget( largeFailuresLabel, "crv_measurement_color_calculator_text" );
      cssProvider.ThemeWidget( largePassesLabel, "crv_measurement_color_calculator_text" );
      cssProvider.ThemeWidget( largeFailuresValue, "crv_measurement_color_extra_large_text" );
      cssProvider.ThemeWidget( largePassesValue, "crv_measurement_color_extra_large_text" );
      cssProvider.ThemeWidget( textBoxWithContext, "crv_channel_color" );
      cssProvider.ThemeWidget( labelMeasurementCounter2, "crv_large_text" );

      // All three sections are realized and shown here. UpdateCalculatorView then hides the ones
      // the current style does not use.
      ShowAll();
    }

    /// <summary>
    /// Stacks all three style sections in one vertical box. Only one is visible at a time, as
    /// UpdateCalculatorView decides. The section for the default style is packed at the end with
    /// fill, and the other two are packed at the start without fill.
    /// </summary>
    private Widget CreateInnerView()
    {
      var view = new VBox( homogeneous: false, spacing: 0 )
      {
        Vexpand = true
      };

      detailsView = CreateDetailsView();
      detailsLarge = CreateDetailsLarge();
      detailsDetails = CreateDetailsDetails();
      view.PackStart( detailsView, expand: true, fill: false, padding: 0 );
      view.PackStart( detailsDetails, expand: true, fill: false, padding: 0 );
      view.PackEnd( detailsLarge, expand: true, fill: true, padding: 0 );
      return view;
    }

    /// <summary>
    /// Returns the stylesheet for the lozenge. Only ChannelColor is substituted here, through the
    /// single-brace interpolation. Each quadruple brace collapses to a literal double brace in the
    /// interpolated verbatim string, so {{{{$smallFont}}}} is emitted as {{$smallFont}}. That token
    /// stays in the returned text for the theme provider to handle.
    /// </summary>
    private string CreateCssWithThemeColors()
    {
      return
      $@"
.crv_channel_color,
.crv_channel_color:hover {{
  color: {ColorExtensions.ToCssString( viewModel.ChannelColor )};
}}

.crv_measurement_color,
.crv_measurement_color:hover {{
  color: {{{{CalculatorTextBoxFontColor}}}};
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{{{$smallFont}}}};
}}

.crv_measurement_color_large_text,
.crv_measurement_color_large_text:hover {{
  color: {{{{CalculatorTextBoxFontColor}}}};
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{{{$largeFont}}}};
}}

.crv_measurement_color_calculator_text,
.crv_measurement_color_calculator_text:hover {{
  color: {{{{CalculatorTextBoxFontColor}}}};
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{{{$calculatorFont}}}};
}}

.crv_measurement_color_extra_large_text,
.crv_measurement_color_extra_large_text:hover {{
  color: {{{{CalculatorTextBoxFontColor}}}};
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{{{$measurementLargeFont}}}};
}}

.crv_small_text {{
  color: {{{{UpDownGroupContainerEnabledForegroundColor}}}};
  border: none;
  font-stretch: ultra-condensed;
  font-size: {{{{$xsmallFont}}}};
}}

.gridBoxWithBorder {{
  border-radius: {{{{$noneCornerRadius}}}};
  border: 1px solid {{{{MainWindowBorderColor}}}};
  border-bottom-width: 0px;
  border-left-width: 0px;
}}

.notleftestGridBox {{
  border-right-width: 0px;
}}

.crv_normal_text {{
  font-size: {{{{$largeFont}}}};
  font-stretch: ultra-condensed;
}}

.crv_large_text {{
  color: {{{{UpDownGroupContainerEnabledForegroundColor}}}};
  font-size: {{{{$measurementLargeFont}}}};
  font-stretch: ultra-condensed;
}}

.crv_result_label {{
  color: {{{{MainWindowForegroundColor}}}};
  font-stretch: ultra-condensed;
}}

.crv_result_value {{
  color: {{{{CalculatorTextboxForegroundColor}}}};
  font-size: {{{{$largeFont}}}};
  font-stretch: ultra-condensed;
}}";
    }
    /// <summary>
    /// Builds the single-row section shown for the Compact style. From left to right it holds the
    /// channel name, the mask name and, at the right edge, a small grid of failure and pass counts.
    /// </summary>
    private HBox CreateDetailsView()
    {
      // Capped at a width of 40 inside a wrapper 45 wide. Long channel names are ellipsized in the
      // middle instead of widening the row.
      compactChannelTextBox = new FixedSizedTextBox
      {
        Hexpand = true,
        Vexpand = false,
        Valign = Align.Center,
        Halign = Align.Center,
        HeightRequest = 28,
        Yalign = 0.5f,
        MaxWidth = 40,
        MarginLeft = 5,
        MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
        Ellipsize = EllipsizeMode.Middle,
        CropText = true,
      };
      compositeDisposable.Add( compactChannelTextBox );

      var channelWrapper = new HBox
      {
        Hexpand = false,
        Vexpand = false,
        Valign = Align.Start,
        Halign = Align.Start,
        WidthRequest = 45
      };
      channelWrapper.PackStart( compactChannelTextBox, expand: false, fill: false, padding: 0 );

      // Mask name box, capped at width 150 and ellipsized the same way as the channel box.
      compactMaskNameTextBox = new FixedSizedTextBox
      {
        Hexpand = true,
        Vexpand = false,
        Valign = Align.Center,
        Halign = Align.Center,
        HeightRequest = 28,
        Yalign = 0.5f,
        MaxWidth = 150,
        MarginLeft = 5,
        MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
        Ellipsize = EllipsizeMode.Middle,
        CropText = true,
      };
      compositeDisposable.Add( compactMaskNameTextBox );

      var testWrapper = new HBox
      {
        Hexpand = false,
        Vexpand = false,
        Valign = Align.Start,
        Halign = Align.Start,
      };
      testWrapper.PackStart( compactMaskNameTextBox, expand: false, fill: false, padding: 0 );

      // The Attach calls below place these four labels in a 2x2 grid. The failures label sits
      // above the failure count in column 0, and the passes label sits above the pass count in
      // column 1.
      measurementCounter_L = new Label
      {
        Valign = Align.Fill,
        Halign = Align.Center
      };
      measurementCounter_V = new Label
      {
        Valign = Align.Fill,
        Halign = Align.Center
      };
      measurementCounter1Label = new Label
      {
        Valign = Align.Fill,
        Halign = Align.Center
      };
      measurementCounter1Value = new Label
      {
        Valign = Align.Fill,
        Halign = Align.Center
      };
      var labels = new Grid
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        ColumnSpacing = 5,
        MarginRight = 5,
        ColumnHomogeneous = false,
        RowHomogeneous = false
      };
      labels.Attach( measurementCounter_L, 0, 0, 1, 1 );
      labels.Attach( measurementCounter_V, 0, 1, 1, 1 );
      labels.Attach( measurementCounter1Label, 1, 0, 1, 1 );
      labels.Attach( measurementCounter1Value, 1, 1, 1, 1 );

      var headWrapperInner = new HBox
      {
        HeightRequest = 28
      };
      headWrapperInner.PackStart( channelWrapper, expand: false, fill: false, padding: 0 );
      headWrapperInner.PackStart( testWrapper, expand: false, fill: false, padding: 0 );
      // PackEnd keeps the count grid pinned to the right edge however wide the two name boxes are.
      headWrapperInner.PackEnd( labels, expand: false, fill: false, padding: 0 );
      return headWrapperInner;
    }

    /// <summary>
    /// Builds the section shown for the default style, which covers Detailed. The image and mask
    /// name fill the left column and the stats grid fills the right, each spanning three rows.
    /// Between them, the channel name spans the top row and the failure and pass pairs sit side by
    /// side beneath it.
    /// </summary>
    private Grid CreateDetailsLarge()
    {
      var view = new Grid
      {
        Name = viewModel?.MaskName + "_DetailsContent",
        Valign = Align.Fill,
        Halign = Align.Fill,
        HeightRequest = 32
      };

      // This box displays the channel name (see NotifyPropertyChanged_ChannelName). It has the
      // channel color class and a maximum width of 165.
      labelMeasurementCounter = new FixedSizedTextBox
      {
        Hexpand = false,
        Vexpand = false,
        Valign = Align.Center,
        Halign = Align.Start,
        Yalign = 0.5f,
        MaxWidth = 165,
        HeightRequest = 8,
        MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
        Ellipsize = EllipsizeMode.Middle,
        CropText = true,
        MarginTop = 6
      };
      compositeDisposable.Add( labelMeasurementCounter );

      var imageAndFriendsWrapper = GenerateImageAndNameContent();
      var failureFriendsWrapper = GenerateFailureLabelAndCounterContent();
      var parameterFriendsWrapper = GenerateParameterLabelAndCounterContent();
      var statsWrapper = GenerateStatsWrapper( 30, 55 );

      // The second argument is the cell width handed to GenerateGridCellBox: 54 for the image, 125
      // for the channel, 78 for each count pair and 85 for the stats. Attach takes column, row,
      // column span and row span, so the stats grid sits at column 4 with rows 0 to 2.
      view.Attach( GtkHelpers.GenerateGridCellBox( imageAndFriendsWrapper, 54, 0, vboxes ), 0, 0, 1, 3 );
      view.Attach( GtkHelpers.GenerateGridCellBox( labelMeasurementCounter, 125, 0, vboxes ), 1, 0, 3, 1 );
      view.Attach( GtkHelpers.GenerateGridCellBox( failureFriendsWrapper, 78, 0, vboxes ), 1, 1, 1, 1 );
      view.Attach( GtkHelpers.GenerateGridCellBox( parameterFriendsWrapper, 78, 0, vboxes ), 2, 1, 1, 1 );
      view.Attach( GtkHelpers.GenerateGridCellBox( statsWrapper, 85, 0, vboxes ), 4, 0, 1, 3 );

      return view;
    }

    /// <summary>
    /// Builds the section shown for the Large style. Column 0 holds the channel name above the mask
    /// name. Column 1 spans both rows with a right-aligned table of failures and passes.
    /// </summary>
    private Grid CreateDetailsDetails()
    {
      var view = new Grid
      {
        ColumnHomogeneous = false,
        RowHomogeneous = true
      };

      // The font can shrink between the measurement large maximum and minimum sizes. Longer
      // channel names are ellipsized in the middle.
      textBoxWithContext = new FixedSizedTextBox
      {
        Hexpand = true,
        Vexpand = true,
        Valign = Align.Start,
        Halign = Align.Fill,
        HeightRequest = 56,
        Yalign = 0.5f,
        MaxWidth = 200,
        Justify = Justification.Left,

        MaxFontSize = FontSizeVariables.MeasurementLargeFontSize,
        MinFontSize = FontSizeVariables.MeasurementLargeMinSizeFontSize,
        Ellipsize = EllipsizeMode.Middle,
        CropText = true
      };
      compositeDisposable.Add( textBoxWithContext );

      var textboxWrapper = new HBox
      {
        Hexpand = true,
        Vexpand = true,
        Valign = Align.Start,
        Halign = Align.Fill,
      };
      textboxWrapper.PackStart( textBoxWithContext, expand: true, fill: true, padding: 0 );

      // Despite its name, this box shows the mask name (see NotifyPropertyChanged_MaskName). It is
      // styled with crv_large_text.
      labelMeasurementCounter2 = new FixedSizedTextBox
      {
        Hexpand = false,
        Vexpand = true,
        Valign = Align.Start,
        Halign = Align.Start,
        HeightRequest = 56,
        Yalign = 0.5f,
        MaxWidth = 200,
        Justify = Justification.Left,

        MaxFontSize = FontSizeVariables.MeasurementLargeFontSize,
        MinFontSize = FontSizeVariables.MeasurementLargeMinSizeFontSize,
        Ellipsize = EllipsizeMode.Middle,
        CropText = true
      };

      compositeDisposable.Add( labelMeasurementCounter2 );

      var channelWrapper = GtkHelpers.AddToLayout( labelMeasurementCounter2, -1, false, -1 );
      channelWrapper.Vexpand = true;

      // The value labels below are 100 wide and right-aligned through Xalign 1.0, so the digits of
      // the two counts line up at the right edge.
      largeFailuresLabel = new Label
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        Justify = Justification.Right,
        MarginRight = 5,
        Xalign = 1.0f,
      };
      largeFailuresValue = new Label
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        Justify = Justification.Right,
        WidthRequest = 100,
        Xalign = 1.0f,
      };

      largePassesLabel = new Label
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        Justify = Justification.Right,
        MarginRight = 5,
        Xalign = 1.0f
      };
      largePassesValue = new Label
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        Justify = Justification.Right,
        WidthRequest = 100,
        Xalign = 1.0f
      };
      // RowHomogeneous gives the failures row and the passes row equal height.
      var labels1 = new Grid
      {
        Valign = Align.Fill,
        Halign = Align.End,
        Vexpand = true,
        Hexpand = false,
        MarginRight = 5,
        ColumnHomogeneous = false,
        RowHomogeneous = true,
      };

      labels1.Attach( largeFailuresLabel, 0, 0, 1, 1 );
      labels1.Attach( largeFailuresValue, 1, 0, 1, 1 );
      labels1.Attach( largePassesLabel, 0, 1, 1, 1 );
      labels1.Attach( largePassesValue, 1, 1, 1, 1 );

      view.Attach( textboxWrapper, 0, 0, 1, 1 );
      view.Attach( channelWrapper, 0, 1, 1, 1 );
      // The count table spans both rows of column 1, so it stays level with both the channel row
      // and the mask-name row.
      view.Attach( labels1, 1, 0, 1, 2 );

      return view;
    }

    /// <summary>
    /// Builds a two-column stats table with cell widths given by the caller. The caller
    /// CreateDetailsLarge passes 30 for captions and 55 for values. Captions are right-aligned with
    /// margin 8 and values left-aligned. Rows 0, 1 and 4 hold the result, the fail rate and the
    /// capture count.
    /// </summary>
    private Widget GenerateStatsWrapper( int firstColumnWidth, int secondColumnWidth )
    {
      var gridView = new Grid
      {
        Name = viewModel?.MaskName + "_DetailsStatsContent",
        Valign = Align.Fill,
        Halign = Align.Fill,
        RowHomogeneous = true
      };

      // Field names do not match content. detailsStatus gets the Result caption and
      // labelFirstMeasurementStatus the pass/fail text. labelSecondMeasurementCounter gets the
      // FailRate caption and labelSecondMeasurementStatus the rate. labelFirstMeasurementCounter
      // gets the CaptureCounter caption and labelMeasurementStatus the total buffers.
      detailsStatus = new Label( "" ) { Valign = Align.Center, Halign = Align.End, MarginRight = 8 };
      labelFirstMeasurementStatus = new Label( "" ) { Valign = Align.Center, Halign = Align.Start };
      labelSecondMeasurementCounter = new Label( "" ) { Valign = Align.Center, Halign = Align.End, MarginRight = 8 };
      labelSecondMeasurementStatus = new Label( "" ) { Valign = Align.Center, Halign = Align.Start };
      labelFirstMeasurementCounter = new Label( "" ) { Valign = Align.Center, Halign = Align.End, MarginRight = 8 };
      labelMeasurementStatus = new Label( "" ) { Valign = Align.Center, Halign = Align.Start };
      // An empty box spanning rows 0 to 4 makes the grid five rows tall. With RowHomogeneous, rows
      // 2 and 3 stay as empty equal-height rows, which keeps the capture counter row at the
      // bottom.
      gridView.Attach( new Box( Orientation.Horizontal, 0 ), 0, 0, 1, 5 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( detailsStatus, firstColumnWidth, 0, vboxesShort ), 0, 0, 1, 1 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( labelFirstMeasurementStatus, secondColumnWidth, 0, vboxesShort ), 1, 0, 1, 1 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( labelSecondMeasurementCounter, firstColumnWidth, 0, vboxesShort ), 0, 1, 1, 1 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( labelSecondMeasurementStatus, secondColumnWidth, 0, vboxesShort ), 1, 1, 1, 1 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( labelFirstMeasurementCounter, firstColumnWidth, 0, vboxesShort ), 0, 4, 1, 1 );
      gridView.Attach( GtkHelpers.GenerateGridCellBox( labelMeasurementStatus, secondColumnWidth, 0, vboxesShort ), 1, 4, 1, 1 );
      return gridView;
    }

    /// <summary>
    /// Lays out the mask icon above the mask name, with small Gtk.Layout spacers at the grid
    /// corners. Every spacer is added to compositeDisposable.
    /// </summary>
    private Widget GenerateImageAndNameContent()
    {
      var imageAndNameWrapper = new Grid
      {
        Name = viewModel?.MaskName + "_ImageAndNameContent",
        Valign = Align.Fill,
        Halign = Align.Fill
      };

      img = new Image() { WidthRequest = 54 };
      labelMeasurementImgName = new Label( "empty" ) { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center, Ellipsize = EllipsizeMode.Middle };
      // Extra width on each side of the image. The name label is 54 + 3 + 3 = 60 wide, so it
      // extends slightly past the 54-wide icon on both sides.
      int adjustmentWidth = 3;
      var topLeftCorner = new Gtk.Layout( null, null ) { Name = "TL", WidthRequest = 2, HeightRequest = 2 };
      compositeDisposable.Add( topLeftCorner );
      var innerCorner = new Gtk.Layout( null, null ) { Name = "InnerAdj", WidthRequest = adjustmentWidth, HeightRequest = 2 };
      compositeDisposable.Add( innerCorner );
      var innerCornerLower = new Gtk.Layout( null, null ) { Name = "InnerAdj", WidthRequest = adjustmentWidth, HeightRequest = 2 };
      compositeDisposable.Add( innerCornerLower );
      var bottomRightCorner = new Gtk.Layout( null, null ) { Name = "BR", WidthRequest = 2, HeightRequest = 2 };
      compositeDisposable.Add( bottomRightCorner );

      img.Valign = Align.Center;
      img.Halign = Align.Center;
      labelMeasurementImgName.Halign = Align.Center;
      labelMeasurementImgName.WidthRequest = 54 + adjustmentWidth + adjustmentWidth;
      var lowerPart = GtkHelpers.AddToLayout( labelMeasurementImgName, labelMeasurementImgName.WidthRequest, false, 24 );

      // The spacers occupy the corners at (0,0) and (1,0) and at (3,4) and (4,4). The image is at
      // column 2, row 1, and the separator goes below it at row 2. The name spans columns 1 to 3
      // on row 3.
      imageAndNameWrapper.Attach( topLeftCorner, 0, 0, 1, 1 );
      imageAndNameWrapper.Attach( innerCorner, 1, 0, 1, 1 );
      imageAndNameWrapper.Attach( img, 2, 1, 1, 1 );

      var verticalLineSep = new Gtk.Layout( null, null ) { Name = "VerSep", WidthRequest = 54, HeightRequest = 2 };
      compositeDisposable.Add( verticalLineSep );

      imageAndNameWrapper.AttachNextTo( verticalLineSep, img, PositionType.Bottom, 1, 1 );

      imageAndNameWrapper.Attach( lowerPart, 1, 3, 3, 1 );
      imageAndNameWrapper.Attach( innerCornerLower, 3, 4, 1, 1 );
      imageAndNameWrapper.Attach( bottomRightCorner, 4, 4, 1, 1 );

      imageAndNameWrapper.Hexpand = true;
      return imageAndNameWrapper;
    }

    /// <summary>
    /// A vertical pair for the failures caption and count. Both start as "empty" until localization
    /// and the first FailedBuffers update replace them.
    /// </summary>
    private Widget GenerateFailureLabelAndCounterContent()
    {
      var failureFriendsWrapper = new VBox( false, 0 )
      {
        Name = viewModel?.MaskName + "_FailureLabelAndCounterContent",
        Halign = Align.Start,
        Valign = Align.Center
      };

      measurementStatus_Failure_L = new( "empty" ) { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
      compositeDisposable.Add( measurementStatus_Failure_L );
      measurementStatus_Failure_V = new( "empty" ) { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
      compositeDisposable.Add( measurementStatus_Failure_V );
      failureFriendsWrapper.PackStart( measurementStatus_Failure_L, fill: false, expand: false, padding: 0 );
      failureFriendsWrapper.PackStart( measurementStatus_Failure_V, fill: false, expand: false, padding: 0 );

      return failureFriendsWrapper;
    }

    /// <summary>
    /// The pass counterpart of the failure pair, aligned to the end with a right margin of 32. Its
    /// VBox is given the same Name string as the failure pair's.
    /// </summary>
    private Widget GenerateParameterLabelAndCounterContent()
    {
      var failureFriendsWrapper = new VBox( false, 0 )
      {
        Name = viewModel?.MaskName + "_FailureLabelAndCounterContent",
        Halign = Align.End,
        Valign = Align.Center,
        MarginRight = 32
      };

      measurementStatus_Pass_L = new( "empty" ) { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
      compositeDisposable.Add( measurementStatus_Pass_L );
      measurementStatus_Pass_V = new( "empty" ) { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
      compositeDisposable.Add( measurementStatus_Pass_V );
      failureFriendsWrapper.PackStart( measurementStatus_Pass_L, fill: false, expand: false, padding: 0 );
      failureFriendsWrapper.PackStart( measurementStatus_Pass_V, fill: false, expand: false, padding: 0 );

      return failureFriendsWrapper;
    }

    /// <summary>
    /// Attaches localized text and the view-model bindings. Every returned handle goes into
    /// compositeDisposable, so all of them are released together in Dispose.
    /// </summary>
    private void InitializeLocalizations()
    {
      // A null result from Localize throws here during construction with the resource name, rather
      // than leaving the lozenge without its icon.
      compositeDisposable.Add( img.Localize( "IconsImages.Measurements_Masks_alpha_216x136", 54, 34 )
                                               ?? throw new NullReferenceException( "Could not load IconsImages.Measurements_Masks_alpha_216x136" ) );

      // The Failures and Passes captions are each applied to three labels, one per layout. The
      // Result, FailRate and CaptureCounter captions are used only in the stats grid.
      compositeDisposable.Add( measurementStatus_Failure_L.Localize( "Masks.Lozenge.Label.Failures" ) );
      compositeDisposable.Add( measurementCounter_L.Localize( "Masks.Lozenge.Label.Failures" ) );
      compositeDisposable.Add( largeFailuresLabel.Localize( "Masks.Lozenge.Label.Failures" ) );
      compositeDisposable.Add( measurementCounter1Label.Localize( "Masks.Lozenge.Label.Passes" ) );
      compositeDisposable.Add( measurementStatus_Pass_L.Localize( "Masks.Lozenge.Label.Passes" ) );
      compositeDisposable.Add( largePassesLabel.Localize( "Masks.Lozenge.Label.Passes" ) );
      compositeDisposable.Add( detailsStatus.Localize( "Masks.Lozenge.Label.Result" ) );

      compositeDisposable.Add( labelSecondMeasurementCounter.Localize( "Masks.Lozenge.Label.FailRate" ) );

      compositeDisposable.Add( labelFirstMeasurementCounter.Localize( "Masks.Lozenge.Label.CaptureCounter" ) );

      // The up button of the group acts as the delete button and runs the view model's
      // DeleteCommand.
      compositeDisposable.Add( upDownGroup.UpButton.AttachObserver( viewModel.DeleteCommand ) );
      compositeDisposable.Add( viewModel.WhenDisposing.Subscribe( OnDisposing ) );
      // Each AttachMethodUp pairs one view-model property with a handler. The handlers only queue
      // main-thread work, so the properties may be raised from other threads.
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.LozengeStyle, NotifyPropertyChanged_LozengeStyle ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.ChannelName, NotifyPropertyChanged_ChannelName ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.ChannelColor, NotifyPropertyChanged_ChannelColor ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.MaskName, NotifyPropertyChanged_MaskName ) );
      // FailedBuffers drives two handlers. Both write the same number to
      // measurementStatus_Failure_V, and the second also updates the compact and Large failure
      // values.
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.FailedBuffers, NotifyPropertyChanged_FailedBuffers ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.FailedBuffers, NotifyPropertyChanged_FailureCount ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.PassedBuffers, NotifyPropertyChanged_PassedBuffers ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.Result, NotifyPropertyChanged_Result ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.FailureRate, NotifyPropertyChanged_FailureRate ) );
      compositeDisposable.Add( viewModel.AttachMethodUp( () => viewModel.TotalBuffers, NotifyPropertyChanged_TotalBuffers ) );
    }

    /// <summary>
    /// Forwards the view model's disposing notice as this view's Disposing event.
    /// </summary>
    private void OnDisposing( IDisposable _ )
    {
      Disposing?.Invoke( this, null );
    }

    /// <summary>
    /// Each NotifyPropertyChanged_ handler captures the new value in a local function and passes it
    /// to InvokeOnMainThread. GTK widgets may only be changed on the main thread. The returned
    /// value is discarded, so the handler does not wait for the update.
    /// </summary>
    private void NotifyPropertyChanged_LozengeStyle( ValueLozengeStyle style )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLayout )!;

      void UpdateLayout()
      {
        UpdateCalculatorView( style );
      }
    }

    /// <summary>
    /// The channel name is shown in all three layouts: the compact box, the Detailed channel box
    /// and the Large top row.
    /// </summary>
    private void NotifyPropertyChanged_ChannelName( string channel )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        compactChannelTextBox.ContentText = channel;
        labelMeasurementCounter.ContentText = channel;
        textBoxWithContext.ContentText = channel;
      }
    }

    /// <summary>
    /// The color argument is not used. ReloadCss reads viewModel.ChannelColor again when it runs on
    /// the main thread.
    /// </summary>
    private void NotifyPropertyChanged_ChannelColor( Velbebex.Common.Types.Drawing.Color channelColor )
    {
      _ = synchronizer.InvokeOnMainThread( ReloadCss )!;
    }

    /// <summary>
    /// Rebuilds the whole stylesheet and loads it into the existing provider, so widgets already
    /// themed pick up the new channel color.
    /// </summary>
    private void ReloadCss()
    {
      cssProvider.LoadCss( CreateCssWithThemeColors() );
    }

    /// <summary>
    /// The mask name goes to the compact name box, the label under the icon and the Large second
    /// row.
    /// </summary>
    private void NotifyPropertyChanged_MaskName( string mask )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        compactMaskNameTextBox.ContentText = mask;
        labelMeasurementImgName.Text = mask;
        labelMeasurementCounter2.ContentText = mask;
      }
    }

    /// <summary>
    /// Updates only the failure count of the Detailed layout. NotifyPropertyChanged_FailureCount
    /// also writes that label.
    /// </summary>
    private void NotifyPropertyChanged_FailedBuffers( int failedBuffers )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        measurementStatus_Failure_V.Text = failedBuffers.ToString();
      }
    }

    /// <summary>
    /// Receives FailedBuffers and writes the count to the compact, Detailed and Large failure
    /// values.
    /// </summary>
    private void NotifyPropertyChanged_FailureCount( int failureCount )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        measurementCounter_V.Text = failureCount.ToString();
        measurementStatus_Failure_V.Text = failureCount.ToString();
        largeFailuresValue.Text = failureCount.ToString();
      }
    }

    /// <summary>
    /// Mirrors the failure handler for passes. The same count appears in all three layouts.
    /// </summary>
    private void NotifyPropertyChanged_PassedBuffers( int passedBuffers )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        measurementCounter1Value.Text = passedBuffers.ToString();
        measurementStatus_Pass_V.Text = passedBuffers.ToString();
        largePassesValue.Text = passedBuffers.ToString();
      }
    }

    /// <summary>
    /// Writes Pass or Fail into the Result row of the stats grid, as chosen by GetResultText.
    /// </summary>
    private void NotifyPropertyChanged_Result( bool result )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        labelFirstMeasurementStatus.Text = GetResultText( result );
      }
    }

    /// <summary>
    /// The rate arrives as a string and is shown unchanged in the FailRate row.
    /// </summary>
    private void NotifyPropertyChanged_FailureRate( string failureRate )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        labelSecondMeasurementStatus.Text = failureRate.ToString();
      }
    }

    /// <summary>
    /// The total is shown in the bottom CaptureCounter row of the stats grid.
    /// </summary>
    private void NotifyPropertyChanged_TotalBuffers( int totalBuffers )
    {
      _ = synchronizer.InvokeOnMainThread( UpdateLabelContent )!;

      void UpdateLabelContent()
      {
        labelMeasurementStatus.Text = totalBuffers.ToString();
      }
    }

    /// <summary>
    /// Shows the section for the given style and hides the other two, then resizes the group.
    /// Compact shows detailsView and Large shows detailsDetails. Detailed and any other value show
    /// detailsLarge.
    /// </summary>
    private void UpdateCalculatorView( ValueLozengeStyle lozengeStyle )
    {
      // Clearing NoShowAll first lets a section hidden by an earlier style be shown again. Setting
      // it on the hidden sections below stops a later ShowAll on an ancestor from revealing them.
      detailsDetails.NoShowAll = false;
      detailsView.NoShowAll = false;
      detailsLarge.NoShowAll = false;

      // Configure Layout 
      // 1. Hide unrelevant parts
      switch ( lozengeStyle )
      {
        case ValueLozengeStyle.Compact:
          detailsDetails.NoShowAll = true;
          detailsLarge.NoShowAll = true;
          detailsDetails.Hide();
          detailsView.Show();
          detailsLarge.Hide();
          break;

        case ValueLozengeStyle.Large:
          detailsView.NoShowAll = true;
          detailsLarge.NoShowAll = true;
          detailsView.Hide();
          detailsLarge.Hide();
          detailsDetails.Show();
          // Sets the channel box back to its build-time maximum of 200 each time Large is
          // selected.
          textBoxWithContext.MaxWidth = 200;
          break;

        default:
          detailsDetails.NoShowAll = true;
          detailsView.NoShowAll = true;
          detailsDetails.Hide();
          detailsView.Hide();
          detailsLarge.Show();
          break;
      }

      // Worked sizes: Compact gives 360x31, Detailed 360x70 and Large 475x113.
      upDownGroup.HeightRequest = GetHeightOfView( lozengeStyle );
      upDownGroup.WidthRequest = GetWidthOfView( lozengeStyle );
    }

    /// <summary>
    /// Fetches the text from the static localizer when called, so each result change uses the
    /// current string for Pass or Fail.
    /// </summary>
    private string GetResultText( bool result )
    {
      return result ? localizer.GetString( "Masks.Lozenge.Label.Result.Pass" ) : localizer.GetString( "Masks.Lozenge.Label.Result.Fail" );
    }

    /// <summary>
    /// Compact and any unlisted style fall through to the compact height of 31.
    /// </summary>
    public override int GetHeightOfView( ValueLozengeStyle lozengeStyle ) => lozengeStyle switch
    {
      ValueLozengeStyle.Detailed => HeightOfViewDetailed,
      ValueLozengeStyle.Large => HeightOfViewLarge,
      _ => HeightOfViewCompact,
    };

    /// <summary>
    /// Only Large is wider, at 475. Every other style uses 360, which is wider than the 335 set at
    /// construction.
    /// </summary>
    public override int GetWidthOfView( ValueLozengeStyle lozengeStyle ) => lozengeStyle switch
    {
      ValueLozengeStyle.Large => 475,
      _ => 360,
    };

    /// <summary>
    /// Only disposing with true releases the collection. This disposes the owned widgets, the CSS
    /// provider and every subscription, so no handler runs after this point.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        compositeDisposable.Dispose();
      }

      base.Dispose( disposing );
    }
  }
}
