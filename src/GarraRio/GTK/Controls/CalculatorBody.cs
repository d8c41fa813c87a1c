/*
 * Provides a GTK keypad, slider and preset panel that edit one number property of a view model,
 * bounded by a second range property; both are picked out by property-access expressions that the
 * constructor resolves to reflected properties. Digit, sign, separator, backspace and magnitude
 * buttons, and matching key presses, become string tokens pushed into a reactor. The reactor's
 * value and unit events then drive the display label and the magnitude buttons. The slider and
 * mouse scrolling bypass the reactor and write the property directly through reflection, while
 * view model change notifications move the slider back and refresh the range. The reactor exists
 * only after Configure is called, and a hidden flag set by OnShown and OnHidden blocks slider
 * writes while the widget is not shown. Every subscription, button, the reactor and the CSS
 * provider are owned by one CompositeDisposable released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;

namespace GarraRio.GTK.Controls
{
	public class CalculatorBody<TViewModel> : EventBox
		where TViewModel : ViewModelBase
	{
		#region Fields

		/// <summary>
		/// Read once per closed generic type from the current culture; it is both the label of the
		/// separator button and the token sent for it.
		/// </summary>
		private static readonly string DecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

		/// <summary>
		/// The $slider placeholder is filled with one of the two slider sheets below by the engine
		/// built in SetCssStyle; the other double-brace names go to ThemeCssProvider with the
		/// sheet. The has-error-border and has-no-error-border rules are the pair that
		/// SetErrorStyle swaps.
		/// </summary>
		private const string StyleSheet = @"
@define-color normal_slider_ellipse {{CalculatorSliderEllipseColor}};
@define-color hover_slider_ellipse {{CalculatorButtonPressedBackgroundColor}};
@define-color pressed_slider_ellipse {{MultiStatePressedBackgroundColor}};
@define-color slider_trench {{CalculatorTextboxForegroundColor}};

.fc_calcbutton,
.fc_calcbutton * {
  border-radius: {{$normalCornerRadius}};
  background-color: {{CalculatorButtonNormalBackgroundColor}};
  color: {{CalculatorButtonNormalForegroundColor}};
}

.fc_calcbutton:hover,
.fc_calcbutton:hover * {
  background-color: {{CalculatorButtonHoverBackgroundColor}};
  color: {{CalculatorButtonHoverForegroundColor}};
}

.fc_calcbutton:hover:active,
.fc_calcbutton:hover:active * {
  background-color: {{CalculatorButtonPressedBackgroundColor}};
  color: {{CalculatorButtonPressedForegroundColor}};
}

.fc_calcbutton:checked,
.fc_calcbutton:checked * {
  background-color: {{CalculatorButtonSelectedBackgroundColor}};
  color: {{CalculatorButtonSelectedForegroundColor}};
}

.fc_slider_label {
  color: {{CalculatorTextBoxFontColor}};
  font-size: {{$mediumFont}};
}

#CalculatorTextBox {
  border-radius: {{$normalCornerRadius}};
  background-color: {{CalculatorTextboxBackgroundColor}};
  color: {{CalculatorTextBoxFontColor}};
  padding: 7px;
  font-weight: normal;
}

.has-error-border{
  border: 1px solid {{CalculatorTextBoxErrorColor}};
}
.has-no-error-border{
  border: 1px solid {{CalculatorTextboxForegroundColor}};
}

{{$slider}}

";

		/// <summary>
		/// Styles the slider through class selectors (scale, trough) and uses the @-colors defined
		/// at the top of StyleSheet, so it is only valid once embedded there.
		/// </summary>
		private const string LegacySliderStyleSheet = @"
.velbebex_slider.scale {
  background-color: @normal_slider_ellipse;
  border: 0px solid transparent;
  border-radius: 10px;
}

.velbebex_slider.scale:hover {
  background-color: @hover_slider_ellipse;
}

.velbebex_slider.scale:active {
  background-color: @pressed_slider_ellipse;
}

.velbebex_slider.scale.horizontal {
  margin: 2px 0px 2px 0px;
}

.velbebex_slider.scale.vertical {
  margin: 0px 2px 0px 2px;
}

.velbebex_slider.scale.trough {
  background-color: transparent;
  border: 1px solid @slider_trench;
  margin: 6px;
}

.velbebex_slider.scale.trough.horizontal {
  margin: 6px 4px 6px 4px;
}

.velbebex_slider.scale.trough.vertical {
  margin: 4px 6px 4px 6px;
}
";

		/// <summary>
		/// Node-based selectors for contents, trough and slider; the -4px margins let the knob
		/// overhang the trough on both sides of its short axis.
		/// </summary>
		private const string SliderStyleSheet = @"
.velbebex_slider.horizontal > contents {
  margin-left: 5px;
  margin-right: 5px;
}

.velbebex_slider.vertical > contents {
  margin-top: 5px;
  margin-bottom: 5px;
}

.velbebex_slider > contents > trough {
  background-color: transparent;
  border: 1px solid @slider_trench;
  border-radius: {{$largeCornerRadius}};
}

.velbebex_slider > contents > trough > slider {
  min-height: 10px;
  min-width: 10px;
  border: 0px solid transparent;
  background-color: @normal_slider_ellipse;
  border-radius: {{$largeCornerRadius}};
}

.velbebex_slider.horizontal > contents > trough > slider {
  margin-top: -4px;
  margin-bottom: -4px;
}

.velbebex_slider.vertical > contents > trough > slider {
  margin-left: -4px;
  margin-right: -4px;
}

.velbebex_slider > contents > trough > slider:hover {
  background-color: @hover_slider_ellipse;
}

.velbebex_slider > contents > trough > slider:active {
  background-color: @pressed_slider_ellipse;
}
";

		private readonly IViewLocator viewLocator;
		private readonly EventBox bottomSpacer;
		private readonly EventBox leftSpacer;
		private readonly EventBox rightSpacer;
		private readonly EventBox entrySpacer;
		private readonly EventBox sliderSpacer;
		private readonly EventBox topSpacer;
		private readonly EventBox magnitudeSpacer;
		private readonly FixedButton button0;
		private readonly FixedButton button1;
		private readonly FixedButton button2;
		private readonly FixedButton button3;
		private readonly FixedButton button4;
		private readonly FixedButton button5;
		private readonly FixedButton button6;
		private readonly FixedButton button7;
		private readonly FixedButton button8;
		private readonly FixedButton button9;
		private readonly ThemedImageButton backspaceButton;
		private readonly FixedButton dotButton;
		private readonly CalculatorMagnitudeButton magnitudeButton0;
		private readonly CalculatorMagnitudeButton magnitudeButton1;
		private readonly CalculatorMagnitudeButton magnitudeButton2;
		private readonly CalculatorMagnitudeButton magnitudeButton3;
		private readonly FixedButton negateButton;
		/// <summary>
		/// Both expressions must be a property access, optionally wrapped in a conversion, so the
		/// constructor can extract the PropertyInfo fields below. The constructor filters and
		/// SetErrorStyle read their Name.
		/// </summary>
		private readonly Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression;
		private readonly PropertyInfo rangeProperty;
		private readonly Scale slider;
		private readonly Label sliderMaxLabel;
		private readonly Label sliderMinLabel;
		private readonly Expression<Func<TViewModel, EngineeringNumber>> valueExpression;
		private readonly PropertyInfo valueProperty;
		protected readonly Localizer Localizer;
		protected readonly INumberFormatSiDecimalPlaces NumberFormatDecimalPlaces;
		protected readonly ISynchronizer Synchronizer;
		protected readonly TViewModel ViewModel;

		private Grid mainGrid;
		private bool allowNegative;
		/// <summary>
		/// Null until CheckRange reads a Range from the view model; while null, slider values and
		/// scroll steps are ignored.
		/// </summary>
		private Range<EngineeringNumber> valueRange;
		/// <summary>
		/// Created only by Configure, so keypad and key tokens go nowhere before that call, because
		/// each push uses a null-conditional.
		/// </summary>
		private IReactor reactor;
		/// <summary>
		/// True from construction until OnShown and again after OnHidden; while set, view model
		/// value pushes and slider writes are skipped.
		/// </summary>
		private bool isHidden;

		protected EventBox CalcEntryBorderBox;
		protected HBox CalcEntryBox;
		protected Label CalcEntryDisplay;
		protected Label CalcEntryUnit;
		protected CompositeDisposable Disposable;

		protected bool IsInitialized;
		private Grid sliderGrid;
		private Grid presetGrid;
		/// <summary>
		/// One twentieth of the range span, used both as the slider page increment and as the step
		/// for one scroll notch.
		/// </summary>
		private float sliderStep;
		private readonly bool forcePosNeg;
		private readonly CalculatorCommitModel commitModel;

		/// <summary>
		/// Recomputed by CheckRange; when true, the separator button is hidden and period or comma
		/// keys do nothing.
		/// </summary>
		public bool IntOnly;

		#endregion Fields

		/// <summary>
		/// presetGrid shares the slider grid's cell, so hiding the slider grid first leaves the
		/// presets visible after ShowAll.
		/// </summary>
		internal void ShowWithoutSliderGrid()
		{
			this.sliderGrid.HideAndDisableShowAll();
			base.ShowAll();
		}

		#region Ctor

		/// <summary>
		/// InitializeComponents runs before rangeExpression, forcePosNeg and commitModel are
		/// assigned, so it must not read them; it only needs ViewModel and the widgets built above.
		/// </summary>
		public CalculatorBody(
			TViewModel vm,
			Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
			Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression,
			INumberFormatSiDecimalPlaces numberFormatDecimalPlaces,
			ViewModelBase[] presets = null,
			bool forcePosNeg = false,
			CalculatorCommitModel commitModel = CalculatorCommitModel.Continuous)
		{
			// Used by SetPresetOptions to build a widget for each preset view model.
			this.viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
			this.bottomSpacer = new EventBox() { HeightRequest = 5 };
			this.leftSpacer = new EventBox() { WidthRequest = 5 };
			this.rightSpacer = new EventBox() { WidthRequest = 5 };
			this.entrySpacer = new EventBox() { HeightRequest = 5 };
			this.sliderSpacer = new EventBox() { WidthRequest = 10 };
			this.topSpacer = new EventBox() { HeightRequest = 5 };
			this.magnitudeSpacer = new EventBox() { WidthRequest = 5 };
			this.button0 = new FixedButton(child: new Label("0"), keepWidth: true, keepHeight: true) { Name = "Button0", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button1 = new FixedButton(child: new Label("1"), keepWidth: true, keepHeight: true) { Name = "Button1", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button2 = new FixedButton(child: new Label("2"), keepWidth: true, keepHeight: true) { Name = "Button2", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button3 = new FixedButton(child: new Label("3"), keepWidth: true, keepHeight: true) { Name = "Button3", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button4 = new FixedButton(child: new Label("4"), keepWidth: true, keepHeight: true) { Name = "Button4", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button5 = new FixedButton(child: new Label("5"), keepWidth: true, keepHeight: true) { Name = "Button5", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button6 = new FixedButton(child: new Label("6"), keepWidth: true, keepHeight: true) { Name = "Button6", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button7 = new FixedButton(child: new Label("7"), keepWidth: true, keepHeight: true) { Name = "Button7", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button8 = new FixedButton(child: new Label("8"), keepWidth: true, keepHeight: true) { Name = "Button8", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.button9 = new FixedButton(child: new Label("9"), keepWidth: true, keepHeight: true) { Name = "Button9", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.backspaceButton = new ThemedImageButton(maskResourceId: "IconsImages.Backspace_alpha_144x104", isInverted: false, width: 36, height: 26, gridHorizontalAlign: Align.Center, gridVerticalAlign: Align.Center) { Name = "ButtonBackspace", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.dotButton = new FixedButton(child: new Label(DecimalSeparator), keepWidth: true, keepHeight: true) { Name = "ButtonDot", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			// These labels are only initial; HandleUnit relabels the buttons with the reactor's
			// magnitudes.
			this.magnitudeButton0 = new CalculatorMagnitudeButton(stockId: "µV") { Name = "ButtonM0", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.magnitudeButton1 = new CalculatorMagnitudeButton(stockId: "mV") { Name = "ButtonM1", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.magnitudeButton2 = new CalculatorMagnitudeButton(stockId: "V") { Name = "ButtonM2", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.magnitudeButton3 = new CalculatorMagnitudeButton(stockId: "kV") { Name = "ButtonM3", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			this.negateButton = new FixedButton(child: new Label("±"), keepWidth: true, keepHeight: true) { Name = "ButtonNeg", WidthRequest = 50, HeightRequest = 50, CanFocus = false };
			// Inverted so the maximum is at the top, matching the max label above it and the min
			// label below. The -1 to 1 range holds until SetSliderRange applies the view model
			// range.
			this.slider = new Scale(Orientation.Vertical, -1, 1, 0.01f) { Name = "CalculatorSlider", DrawValue = false, Vexpand = true, Valign = Align.Fill, ValuePos = PositionType.Right, Inverted = true, CanFocus = false };
			this.sliderMaxLabel = new Label(str: "10 V") { Valign = Align.Start, CanFocus = false };
			this.sliderMinLabel = new Label("-10 V") { Valign = Align.End, CanFocus = false };
			this.Localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
			this.Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
			// Stays true until CheckRange recomputes it from the range.
			this.allowNegative = true;
			this.CalcEntryBorderBox = new EventBox() { Name = "CalculatorTextBox" };
			this.CalcEntryBox = new HBox() { Name = "CalculatorTextBoxEntry", Homogeneous = false };
			this.CalcEntryDisplay = new Label { WidthChars = 10, Name = "CalculatorTextBoxDisplay" };
			this.CalcEntryUnit = new Label { WidthChars = 3, Name = "CalculatorTextBoxUnit", WidthRequest = 10, MarginRight = 5 };
			this.Disposable = new CompositeDisposable();
			this.isHidden = true;


			this.ViewModel = vm;
			this.NumberFormatDecimalPlaces = numberFormatDecimalPlaces;
			this.valueExpression = valueExpression;
			this.InitializeComponents();

			this.valueExpression = valueExpression;
			this.rangeExpression = rangeExpression;
			this.forcePosNeg = forcePosNeg;
			this.commitModel = commitModel;


			// A UnaryExpression body covers a conversion wrapped around the member access; any
			// other body leaves valueProperty null.
			var expression = valueExpression.Body as MemberExpression ?? (valueExpression.Body as UnaryExpression)?.Operand as MemberExpression;

			if (expression?.Member is PropertyInfo info)
			{
				this.valueProperty = info;
			}

			var rangeexpression = rangeExpression.Body as MemberExpression ?? (rangeExpression.Body as UnaryExpression)?.Operand as MemberExpression;

			if (rangeexpression?.Member is PropertyInfo rangeInfo)
			{
				this.rangeProperty = rangeInfo;
			}

			// Presets are attached before any range is read; they do not depend on it.
			this.SetPresetOptions(options: presets);

			// Queued to the main thread because CheckRange may touch the slider and labels.
			this.Synchronizer.InvokeOnMainThread(() => { CheckRange(); });

			// Re-reads the range whenever the range property changes; ObserveOn moves the widget
			// work onto the main scheduler.
			this.Disposable.Add(ViewModel.WhenPropertyChanged.Where(a =>
			{
				return a.Equals(this.rangeProperty.Name);
			}).ObserveOn(Synchronizer.MainScheduler).Subscribe(a => CheckRange()));

			// A value change moves the slider, which raises ValueChanged and calls
			// SetValue(float). That call writes back only when != reports a difference, which ends
			// the round trip when the value already matches.
			this.Disposable.Add(ViewModel.WhenPropertyChanged.Where(a =>
			{
				return a.Equals(this.valueProperty.Name);
			}).ObserveOn(Synchronizer.MainScheduler).Subscribe(a => SetValue()));

			// The buttons are handed to Disposable so they are disposed together with the body.
			this.Disposable.Add(this.button0);
			this.Disposable.Add(this.button1);
			this.Disposable.Add(this.button2);
			this.Disposable.Add(this.button3);
			this.Disposable.Add(this.button4);
			this.Disposable.Add(this.button5);
			this.Disposable.Add(this.button6);
			this.Disposable.Add(this.button7);
			this.Disposable.Add(this.button8);
			this.Disposable.Add(this.button9);
			this.Disposable.Add(this.backspaceButton);
			this.Disposable.Add(this.dotButton);
			this.Disposable.Add(this.negateButton);
			this.Disposable.Add(this.magnitudeButton0);
			this.Disposable.Add(this.magnitudeButton1);
			this.Disposable.Add(this.magnitudeButton2);
			this.Disposable.Add(this.magnitudeButton3);
		}

		/// <summary>
		/// Skipped while hidden because OnShown reads the current value anyway before showing.
		/// </summary>
		private void SetValue()
		{
			if (this.isHidden)
			{
				return;
			}
			SetFromViewModel();
		}

		/// <summary>
		/// Example: a range of -10 to 10 gives allowNegative true and sliderStep 20/20 = 1; a range
		/// of 0 to 5 gives allowNegative false unless forcePosNeg, and a step of 0.25. With no
		/// range, min and max fall back to 0, giving step 0 and allowNegative equal to forcePosNeg.
		/// </summary>
		private void CheckRange()
		{
			this.valueRange = this.rangeProperty?.GetValue(ViewModel) as Range<EngineeringNumber>;

			var max = this.valueRange?.Max?.Value ?? 0;
			var min = this.valueRange?.Min?.Value ?? 0;
			this.allowNegative = (min < 0 && max > 0) || this.forcePosNeg;

			var smallest = 20;

			this.sliderStep = (max - min) / smallest;

			// IntOnly is true when SmallestAbsolute is set to a whole number, e.g. 1 gives true
			// and 0.1 gives false.
			this.IntOnly = ((this.valueRange?.IsSmallestAbsoluteSet ?? false) && 
			                Math.Abs(this.valueRange.SmallestAbsolute!.Value - Math.Round((double)this.valueRange.SmallestAbsolute!.Value)) < double.Epsilon);

			// The flags above are still updated without a range or while hidden; the slider itself
			// is configured later by OnShown.
			if (this.valueRange == null || this.isHidden) return;
			SetSliderRange();
		}

		/// <summary>
		/// Requires valueRange to be non-null; the step increment is 0 and the page increment is
		/// sliderStep, and the labels show the bounds as resource strings.
		/// </summary>
		private void SetSliderRange()
		{
			this.slider.SetIncrements(0, this.sliderStep);
			this.sliderMaxLabel.Localize(this.valueRange.Max.ToResourceString());
			this.sliderMinLabel.Localize(this.valueRange.Min.ToResourceString());
			this.slider.SetRange((double)this.valueRange.Min.Value, (double)this.valueRange.Max.Value);

		}

		#endregion Ctor

		#region Init

		#region Component Init

		/// <summary>
		/// mainGrid uses 9 columns: 0 left spacer, 1 to 3 digits, 4 spacer, 5 magnitude buttons, 6
		/// slider spacer, 7 slider or presets and backspace, 8 right spacer. Its rows are 0 top
		/// spacer, 1 entry, 2 spacer, 3 to 6 keys and 8 bottom spacer.
		/// </summary>
		protected void InitializeComponents()
		{
			this.CalcEntryBorderBox.Add(this.CalcEntryBox);
			this.CalcEntryDisplay.SetAlignment(0.95f, 0.5f);
			this.CalcEntryUnit.SetAlignment(0.1f, 0.5f);

			// PackEnd fills from the right, so the unit packed first sits at the far right with
			// the number to its left.
			this.CalcEntryBox.PackEnd(this.CalcEntryUnit, false, false, 0);
			this.CalcEntryBox.PackEnd(this.CalcEntryDisplay, false, false, 0);


			this.mainGrid = new Grid()
			{
				ColumnHomogeneous = false,
				ColumnSpacing = 2,
				RowHomogeneous = false,
				RowSpacing = 2,
				Margin = 2,
				WidthRequest = 50, HeightRequest = 200,
			};

			this.Add(this.mainGrid);

			this.sliderGrid = new Grid()
			{
				ColumnHomogeneous = true,
				ColumnSpacing = 2,
				RowHomogeneous = false,
				RowSpacing = 0,
				Margin = 2,

			};

			this.sliderGrid.Attach(this.sliderMaxLabel, 0, 0, 1, 1);
			this.sliderGrid.Attach(this.slider, 0, 1, 1, 1);
			this.sliderGrid.Attach(this.sliderMinLabel, 0, 2, 1, 1);


			this.presetGrid = new Grid()
			{
				ColumnHomogeneous = true,
				ColumnSpacing = 2,
				RowHomogeneous = true,
				RowSpacing = 2,
			};

			// This placeholder is the grid's first child; SetPresetOptions counts children minus
			// one, so it makes the first preset's counter 0.
			this.presetGrid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 1, 8);
			this.ViewModel.Invalidate();
			// Runs while IsInitialized is still false, so the digit buttons are attached here
			// exactly once.
			this.UpdateLayout();
			// Set before the subscriptions so later UpdateLayout calls from Configure skip
			// HandleNumbers.
			this.IsInitialized = true;


			SetCssStyle();
			IDisposable pushValueEmptySub;

			// Key presses on the display label are translated into button clicks or tokens by
			// OnKeyPressedEvent.
			pushValueEmptySub = Observable.FromEventPattern<KeyPressEventHandler, KeyPressEventArgs>
			(
				a => this.CalcEntryDisplay.KeyPressEvent += a,
				a => this.CalcEntryDisplay.KeyPressEvent -= a
			).Subscribe(a =>
			{
				this.OnKeyPressedEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);



			// Keyboard slider moves call reactor Reset(false), as OnMoveSlider shows.
			pushValueEmptySub = Observable.FromEventPattern<MoveSliderHandler, MoveSliderArgs>
			(
				a => this.slider.MoveSlider += a,
				a => this.slider.MoveSlider -= a
			).Subscribe(a =>
			{
				this.OnMoveSlider(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.slider.ValueChanged += a,
				a => this.slider.ValueChanged -= a
			).Subscribe(a =>
			{
				this.OnValueChanged(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			// Handles change-value with the value carried in the signal arguments rather than the
			// slider's current Value.
			pushValueEmptySub = Observable.FromEventPattern<ChangeValueHandler, ChangeValueArgs>
			(
				a => this.slider.ChangeValue += a,
				a => this.slider.ChangeValue -= a
			).Subscribe(a =>
			{
				this.OnChangeValue(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			// All digit, sign, separator and backspace buttons share OnButtonClickEvent, which
			// chooses the token from the widget Name set in the constructor.
			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button0.Clicked += a,
				a => this.button0.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button1.Clicked += a,
				a => this.button1.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button2.Clicked += a,
				a => this.button2.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button3.Clicked += a,
				a => this.button3.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button4.Clicked += a,
				a => this.button4.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button5.Clicked += a,
				a => this.button5.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button6.Clicked += a,
				a => this.button6.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button7.Clicked += a,
				a => this.button7.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button8.Clicked += a,
				a => this.button8.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.button9.Clicked += a,
				a => this.button9.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.negateButton.Clicked += a,
				a => this.negateButton.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.dotButton.Clicked += a,
				a => this.dotButton.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.backspaceButton.Clicked += a,
				a => this.backspaceButton.Clicked -= a
			).Subscribe(a =>
			{
				this.OnButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			// Magnitude buttons go to OnUomButtonClickEvent instead, which ignores clicks on the
			// already-selected button.
			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.magnitudeButton0.Clicked += a,
				a => this.magnitudeButton0.Clicked -= a
			).Subscribe(a =>
			{
				this.OnUomButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.magnitudeButton1.Clicked += a,
				a => this.magnitudeButton1.Clicked -= a
			).Subscribe(a =>
			{
				this.OnUomButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.magnitudeButton2.Clicked += a,
				a => this.magnitudeButton2.Clicked -= a
			).Subscribe(a =>
			{
				this.OnUomButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);

			pushValueEmptySub = Observable.FromEventPattern<EventHandler, EventArgs>
			(
				a => this.magnitudeButton3.Clicked += a,
				a => this.magnitudeButton3.Clicked -= a
			).Subscribe(a =>
			{
				this.OnUomButtonClickEvent(a.Sender, a.EventArgs);
			});
			Disposable.Add(pushValueEmptySub);
		}

		/// <summary>
		/// Called once, from Configure, because Configure checks for a null reactor first. From
		/// then on the reactor's ValueChanged and UnitChanged drive the display, and the reactor is
		/// disposed with the body.
		/// </summary>
		private void SwitchToPrefix()
		{
			this.reactor = new CalculatorInputReactor<TViewModel>(this.ViewModel, this.valueExpression, this.rangeExpression, this.NumberFormatDecimalPlaces.PrecisionDefinitionFunc, this.commitModel);
			this.Disposable.Add(Observable.FromEvent<System.Action<string>, string>(a => this.reactor.ValueChanged += a, a => this.reactor.ValueChanged -= a).Subscribe(this.HandleValue));
			this.Disposable.Add(Observable.FromEvent<System.Action<string>, string>(a => this.reactor.UnitChanged += a, a => this.reactor.UnitChanged -= a).Subscribe(this.HandleUnit));
			this.Disposable.Add(this.reactor);

			// Only error changes for the bound value property restyle the entry border.
			this.Disposable.Add(this.ViewModel.WhenErrorsChanged.Subscribe(a =>
			{
				if (this.valueProperty.Name.Equals(a))
				{
					this.SetErrorStyle();
				}
			}));
		}

		/// <summary>
		/// Spacers and the right-hand widgets are removed and reattached on every call; the digit
		/// block is attached only on the first call, during initialization.
		/// </summary>
		private void UpdateLayout()
		{
			this.HandleSpacers();
			this.HandleLayout();

			if (!this.IsInitialized)
			{
				this.HandleNumbers();
			}
		}

		#endregion Component Init


		#region Prefix Calculator

		/// <summary>
		/// Must be called before keypad or key input reaches the view model; repeated calls only
		/// redo the layout.
		/// </summary>
		public void Configure()
		{
			if (this.reactor == null)
			{
				SwitchToPrefix();
			}

			this.UpdateLayout();
		}

		/// <summary>
		/// Refreshes the border class after resetting, because the reset may change the view
		/// model's errors.
		/// </summary>
		public void Reset()
		{
			this.reactor?.Reset(true);
			this.SetErrorStyle();
		}

		/// <summary>
		/// Spans: the bottom spacer covers row 8 across all 9 columns, the right spacer covers
		/// column 8 over rows 0 to 7, and the slider spacer covers column 6 over rows 1 to 6.
		/// </summary>
		private void HandleSpacers()
		{
			this.bottomSpacer.SafeRemove();
			this.rightSpacer.SafeRemove();
			this.topSpacer.SafeRemove();
			this.entrySpacer.SafeRemove();
			this.sliderSpacer.SafeRemove();
			this.magnitudeSpacer.SafeRemove();
			this.mainGrid.Attach(this.bottomSpacer, 0, 8, 9, 1);
			this.mainGrid.Attach(this.rightSpacer, 8, 0, 1, 8);
			this.mainGrid.Attach(this.topSpacer, 0, 0, 9, 1);
			this.mainGrid.Attach(this.entrySpacer, 1, 2, 7, 1);
			this.mainGrid.Attach(this.sliderSpacer, 6, 1, 1, 6);
			this.mainGrid.Attach(this.magnitudeSpacer, 4, 3, 1, 4);
		}

		/// <summary>
		/// sliderGrid and presetGrid are attached to the same cell, column 7 rows 3 to 6; which one
		/// shows is left to visibility, as in ShowWithoutSliderGrid.
		/// </summary>
		private void HandleLayout()
		{
			this.CalcEntryBorderBox.SafeRemove();
			this.backspaceButton.SafeRemove();
			this.sliderGrid.SafeRemove();
			this.presetGrid.SafeRemove();
			this.magnitudeButton0.SafeRemove();
			this.magnitudeButton1.SafeRemove();
			this.magnitudeButton2.SafeRemove();
			this.magnitudeButton3.SafeRemove();

			this.mainGrid.Attach(this.CalcEntryBorderBox, 1, 1, 5, 1);
			this.mainGrid.Attach(this.backspaceButton, 7, 1, 1, 1);
			this.mainGrid.Attach(this.sliderGrid, 7, 3, 1, 4);
			this.mainGrid.Attach(this.presetGrid, 7, 3, 1, 4);
			this.mainGrid.Attach(this.magnitudeButton0, 5, 3, 1, 1);
			this.mainGrid.Attach(this.magnitudeButton1, 5, 4, 1, 1);
			this.mainGrid.Attach(this.magnitudeButton2, 5, 5, 1, 1);
			this.mainGrid.Attach(this.magnitudeButton3, 5, 6, 1, 1);
		}

		/// <summary>
		/// Rows 3 to 5 hold 7-8-9, 4-5-6 and 1-2-3, and row 6 holds sign, 0 and separator.
		/// </summary>
		private void HandleNumbers()
		{

			this.mainGrid.Attach(this.leftSpacer, 0, 0, 1, 8);
			this.mainGrid.Attach(this.button7, 1, 3, 1, 1);
			this.mainGrid.Attach(this.button8, 2, 3, 1, 1);
			this.mainGrid.Attach(this.button9, 3, 3, 1, 1);

			this.mainGrid.Attach(this.button4, 1, 4, 1, 1);
			this.mainGrid.Attach(this.button5, 2, 4, 1, 1);
			this.mainGrid.Attach(this.button6, 3, 4, 1, 1);

			this.mainGrid.Attach(this.button1, 1, 5, 1, 1);
			this.mainGrid.Attach(this.button2, 2, 5, 1, 1);
			this.mainGrid.Attach(this.button3, 3, 5, 1, 1);

			this.mainGrid.Attach(this.negateButton, 1, 6, 1, 1);
			this.mainGrid.Attach(this.button0, 2, 6, 1, 1);
			this.mainGrid.Attach(this.dotButton, 3, 6, 1, 1);

		}

		private void HandleValue(string a)
		{
			this.CalcEntryDisplay.Text = a;

		}

		/// <summary>
		/// Falls back to an empty list when there is no reactor, which hides M0, M2 and M3 and,
		/// since no entry is non-empty, M1 as well.
		/// </summary>
		private void HandleUnit(string a)
		{
			this.CalcEntryUnit.Text = a;
			var magnitudes = this.reactor?.Magnitudes ?? new List<string>();


			// Button visibility follows the label layout below. One magnitude uses M1 (none when it
			// is blank: a plain number with no unit, such as a year), two use M1 and M2, three use
			// M0 to M2 and four use all buttons. M0 therefore needs at least three entries and M3
			// needs exactly four.
			this.magnitudeButton0.Visible = magnitudes.Count >= 3;
			this.magnitudeButton1.Visible = magnitudes.Any(m => m.Length > 0);
			this.magnitudeButton2.Visible = magnitudes.Count >= 2;
			this.magnitudeButton3.Visible = magnitudes.Count == 4;

			this.negateButton.Visible = this.allowNegative;

			this.dotButton.Visible = this.IntOnly == false;

			// With two magnitudes, e.g. mV and V, the labels go on M1 and M2, and M0 and M3 keep
			// their old labels while hidden. GetIndex shifts the index down by one for that case
			// so M1 still sends Mag0.
			if (magnitudes.Count == 4)
			{
				this.magnitudeButton0.Label = magnitudes[0];
				this.magnitudeButton1.Label = magnitudes[1];
				this.magnitudeButton2.Label = magnitudes[2];
				this.magnitudeButton3.Label = magnitudes[3];
			}
			else if (magnitudes.Count == 3)
			{
				this.magnitudeButton0.Label = magnitudes[0];
				this.magnitudeButton1.Label = magnitudes[1];
				this.magnitudeButton2.Label = magnitudes[2];
			}
			else if (magnitudes.Count == 2)
			{
				this.magnitudeButton1.Label = magnitudes[0];
				this.magnitudeButton2.Label = magnitudes[1];
			}
			else if (magnitudes.Count == 1)
			{
				this.magnitudeButton1.Label = magnitudes[0];
			}


			// A null label is compared as a space and a null unit as empty, so a null label never
			// matches. Example: unit mV with labels µV, mV, V and kV selects only M1.
			this.magnitudeButton0.IsSelected = Equals(this.magnitudeButton0.Label ?? " ", a ?? "");
			this.magnitudeButton1.IsSelected = Equals(this.magnitudeButton1.Label ?? " ", a ?? "");
			this.magnitudeButton2.IsSelected = Equals(this.magnitudeButton2.Label ?? " ", a ?? "");
			this.magnitudeButton3.IsSelected = Equals(this.magnitudeButton3.Label ?? " ", a ?? "");
		}

		/// <summary>
		/// A null error collection leaves the border class unchanged; otherwise exactly one of the
		/// two border classes is kept.
		/// </summary>
		private void SetErrorStyle()
		{
			var errors = ViewModel.GetErrors(this.valueProperty.Name);

			if (errors == null)
			{
				return;
			}

			// Marshalled to the main thread because the WhenErrorsChanged subscription that calls
			// this is not observed on the main scheduler.
			Synchronizer.InvokeOnMainThread(() =>
			{
				if (errors.Cast<string>().Any())
				{

					if (this.CalcEntryBorderBox.StyleContext.HasClass("has-no-error-border"))
					{
						this.CalcEntryBorderBox.StyleContext.RemoveClass("has-no-error-border");
					}

					this.CalcEntryBorderBox.StyleContext.AddClass("has-error-border");
				}
				else
				{
					if (this.CalcEntryBorderBox.StyleContext.HasClass("has-error-border"))
					{
						this.CalcEntryBorderBox.StyleContext.RemoveClass("has-error-border");
					}

					this.CalcEntryBorderBox.StyleContext.AddClass("has-no-error-border");
				}
			});

		}

		#endregion Prefix Calculator

		#region Scale Calculator

		private void OnMoveSlider(object sender, MoveSliderArgs args)
		{
			this.reactor?.Reset(false);
		}

		/// <summary>
		/// Args[1] is the requested value carried by the change-value signal.
		/// </summary>
		private void OnChangeValue(object sender, ChangeValueArgs args)
		{
			var text = (double)args.Args[1];
			this.SetValue(floatval: (float)text);
		}

		private void OnValueChanged(object sender, EventArgs args)
		{
			this.SetValue(floatval: (float)this.slider.Value);
		}

		/// <summary>
		/// The unit of the current view model value is kept; when that value is null nothing is
		/// written, since no unit is known.
		/// </summary>
		private void SetValue(float floatval)
		{
			if (this.isHidden)
			{
				return;
			}

			// Slider values outside the current range are dropped, not clamped, and so are all of
			// them while there is no range.
			if (this.valueRange == null || floatval > this.valueRange.Max.Value || floatval < this.valueRange.Min.Value) return;

			var engineeringnumberval = this.valueProperty?.GetValue(ViewModel) as EngineeringNumber;

			if (engineeringnumberval != null)
			{
				var buffer = new EngineeringNumber(floatval, engineeringnumberval.Unit);

				if (engineeringnumberval != buffer)
				{
					this.valueProperty.SetValue(ViewModel, buffer);
				}
			}
		}

		/// <summary>
		/// Example: d = 1234.5 with digits = 2 gives floor(log10 1234.5) + 1 = 4 and magnitude
		/// 10000. Then 0.12345 rounds to 0.12, giving 1200. The sign survives because only the
		/// logarithm uses the absolute value, and 0 returns early since its logarithm is undefined.
		/// </summary>
		public static float GetSigFigs(double d, int digits)
		{
			if (d == 0)
				return 0;

			var magnitude = (decimal)Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);

			return (float)(float)(magnitude * Math.Round((decimal)d / magnitude, digits));
		}

		/// <summary>
		/// Setting Value raises ValueChanged, which reaches SetValue(float); it writes nothing
		/// while hidden or when the value already matches.
		/// </summary>
		private void SetFromViewModel()
		{


			var engineeringNumberValue = this.valueProperty?.GetValue(ViewModel) as EngineeringNumber;

			if (engineeringNumberValue != null)
			{
				this.slider.Value = (double)engineeringNumberValue.Value;
			}
		}

		#endregion Scale Calculator

		#region Button Click and Key Press

		/// <summary>
		/// Non-button senders and names without the Button prefix are ignored.
		/// </summary>
		private void OnButtonClickEvent(object o, EventArgs args)
		{
			var btn = o as Button;

			if (btn == null || btn.Name.StartsWith("Button") == false)
			{
				return;
			}

			// Matches Button followed by one digit, so ButtonM0 does not match, since M follows
			// Button; only the first match is used, e.g. Button7 sends 7.
			var regex = new Regex("Button([0-9]{1})");
			var reg = regex.Matches(btn.Name);

			if (reg.Count > 0)
			{
				foreach (var item in reg)
				{
					this.reactor?.Input.OnNext(item.ToString().Replace("Button", ""));

					break;
				}
			}
			else
			{
				// The special tokens are the culture separator, -, Bak and Mag plus the index from
				// GetIndex.
				if (btn.Name == "ButtonDot")
				{
					this.reactor?.Input.OnNext(DecimalSeparator);
				}
				else if (btn.Name == "ButtonNeg")
				{
					this.reactor?.Input.OnNext("-");
				}
				else if (btn.Name == "ButtonBackspace")
				{
					this.reactor?.Input.OnNext("Bak");
				}
				else if (btn.Name.StartsWith("ButtonM"))
				{
					var index = GetIndex(b: btn);
					this.reactor?.Input.OnNext("Mag" + index);
				}
			}
		}

		/// <summary>
		/// Digits, backspace, delete, sign and separator keys click the matching button so they
		/// take the same Clicked path as the mouse. Letters are sent to the reactor as the key's
		/// enum name.
		/// </summary>
		public void OnKeyPressedEvent(object o, KeyPressEventArgs args)
		{
			switch (args.Event.Key)
			{
				case Gdk.Key.BackSpace:
				case Gdk.Key.Delete:
					this.backspaceButton.Click();
					break;

				case Gdk.Key.KP_0:
				case Gdk.Key.Key_0:
					this.button0.Click();
					break;

				case Gdk.Key.Key_1:
				case Gdk.Key.KP_1:
					this.button1.Click();
					break;

				case Gdk.Key.Key_2:
				case Gdk.Key.KP_2:
					this.button2.Click();
					break;

				case Gdk.Key.Key_3:
				case Gdk.Key.KP_3:
					this.button3.Click();
					break;

				case Gdk.Key.Key_4:
				case Gdk.Key.KP_4:
					this.button4.Click();
					break;

				case Gdk.Key.Key_5:
				case Gdk.Key.KP_5:
					this.button5.Click();
					break;

				case Gdk.Key.Key_6:
				case Gdk.Key.KP_6:
					this.button6.Click();
					break;

				case Gdk.Key.Key_7:
				case Gdk.Key.KP_7:
					this.button7.Click();
					break;

				case Gdk.Key.Key_8:
				case Gdk.Key.KP_8:
					this.button8.Click();
					break;

				case Gdk.Key.Key_9:
				case Gdk.Key.KP_9:
					this.button9.Click();
					break;

				case Gdk.Key.A:
				case Gdk.Key.a:
				case Gdk.Key.B:
				case Gdk.Key.b:
				case Gdk.Key.C:
				case Gdk.Key.c:
				case Gdk.Key.D:
				case Gdk.Key.d:
				case Gdk.Key.E:
				case Gdk.Key.e:
				case Gdk.Key.F:
				case Gdk.Key.f:
				case Gdk.Key.G:
				case Gdk.Key.g:
				case Gdk.Key.H:
				case Gdk.Key.h:
				case Gdk.Key.I:
				case Gdk.Key.i:
				case Gdk.Key.J:
				case Gdk.Key.j:
				case Gdk.Key.K:
				case Gdk.Key.k:
				case Gdk.Key.L:
				case Gdk.Key.l:
				case Gdk.Key.M:
				case Gdk.Key.m:
				case Gdk.Key.N:
				case Gdk.Key.n:
				case Gdk.Key.O:
				case Gdk.Key.o:
				case Gdk.Key.P:
				case Gdk.Key.p:
				case Gdk.Key.Q:
				case Gdk.Key.q:
				case Gdk.Key.R:
				case Gdk.Key.r:
				case Gdk.Key.S:
				case Gdk.Key.s:
				case Gdk.Key.T:
				case Gdk.Key.t:
				case Gdk.Key.U:
				case Gdk.Key.u:
				case Gdk.Key.V:
				case Gdk.Key.v:
				case Gdk.Key.W:
				case Gdk.Key.w:
				case Gdk.Key.X:
				case Gdk.Key.x:
				case Gdk.Key.Y:
				case Gdk.Key.y:
				case Gdk.Key.Z:
				case Gdk.Key.z:
					this.reactor?.Input.OnNext(args.Event.Key.ToString());
					break;

				// Minus always goes through the sign button, and only when negatives are allowed.
				case Gdk.Key.KP_Subtract:
				case Gdk.Key.minus:
					if (this.allowNegative)
						this.negateButton.Click();
					break;

				case Gdk.Key.KP_Add:
				case Gdk.Key.plus:

					// Plus clicks the sign button only when the current text starts with -, so it
					// can make a negative value positive but never the reverse.
					if (this.reactor != null && this.reactor.Value.StartsWith("-") && this.allowNegative)
					{
						this.negateButton.Click();
					}
					break;

				// Both period and comma enter the culture's separator through the dot button,
				// unless the range is integer-only.
				case Gdk.Key.period:
				case Gdk.Key.comma:

					if (this.IntOnly == false)
					{
						this.dotButton.Click();
					}
					break;

				default:
					break;
			}
		}


		/// <summary>
		/// Any direction other than Up counts as a step down. Example: range 0 to 5 with step 0.25
		/// and value 4.9 gives 5.15 on Up, which is clamped to 5 before being written with the
		/// current unit.
		/// </summary>
		public void OnScrollEvent(object o, ScrollEventArgs args)
		{
			var valueFloat = this.valueProperty?.GetValue(this.ViewModel) as EngineeringNumber;

			if (valueFloat == null || this.valueRange == null)
			{
				return;
			}

			var buffer = args.Event.Direction == Gdk.ScrollDirection.Up ? valueFloat.Value + this.sliderStep : valueFloat.Value - this.sliderStep;

			buffer = buffer > this.valueRange.Max.Value ? this.valueRange.Max.Value : buffer < this.valueRange.Min.Value ? this.valueRange.Min.Value : buffer;
			this.valueProperty.SetValue(ViewModel, new EngineeringNumber(buffer, valueFloat.Unit));
		}

		/// <summary>
		/// Clicking the already-selected magnitude sends nothing, so only a change of unit reaches
		/// the reactor.
		/// </summary>
		private void OnUomButtonClickEvent(object o, EventArgs args)
		{
			var btn = o as SelectedButton;

			if (btn == null || btn.IsSelected)
			{
				return;
			}

			if (btn.Name.StartsWith("ButtonM"))
			{
				var index = GetIndex(b: btn);
				this.reactor?.Input.OnNext("Mag" + index);
			}
		}

		/// <summary>
		/// Example: ButtonM2 parses to 2. With two magnitudes the labels sit on M1 and M2, so this
		/// returns 1, which is magnitudes[1]; with three or four it returns 2. With no reactor the
		/// comparison is false and the raw index is returned.
		/// </summary>
		private object GetIndex(Button b)
		{
			var index = int.Parse(b.Name.Replace("ButtonM", ""));
			return this.reactor?.Magnitudes.Count < 3 ? index - 1 : index;
		}

		#endregion Button Click and Key Press

		#region Extra

		public void SetPresetOptions(ViewModelBase[] options)
		{

			if (options == null) return;

			// Presets are laid out in columns of up to eight rows. For example, 10 options give
			// columns = (10-1)/8+1 = 2 of rows = (10-1)/2+1 = 5, and the first option (counter 0)
			// goes to column 0, row 0.
			var columns = (options.Length - 1) / 8 + 1;
			var rows = (options.Length - 1) / columns + 1;

			foreach (var option in options)
			{
				// Child count minus the placeholder Box gives the running counter, so views that
				// are not widgets leave no gap. Example with 10 options and 5 rows: the sixth
				// widget has counter 5 and goes to column 1, row 0.
				var counter = this.presetGrid.Children.Length - 1;

				if (this.viewLocator.CreateView(option.GetType(), option) is Widget widget)
				{
					widget.WidthRequest = 50;

					var column = counter / rows;
					var row = counter % rows;

					this.presetGrid.Attach(widget, column, row, 1, 1);
				}
			}
		}

		#endregion Extra

		#endregion Init

		#region Signal Handlers

		/// <summary>
		/// The range and value are applied while isHidden is still true, so the ValueChanged raised
		/// by moving the slider writes nothing back to the view model.
		/// </summary>
		protected override void OnShown()
		{
			if (this.valueRange != null)
			{
				this.SetSliderRange();
			}
			this.SetFromViewModel();
			this.isHidden = false;
			base.OnShown();
		}

		/// <summary>
		/// In WhenFinished mode the reactor's pending value is committed on hide, which requires
		/// Configure to have created the reactor.
		/// </summary>
		protected override void OnHidden()
		{
			if (this.commitModel == CalculatorCommitModel.WhenFinished)
			{
				this.reactor.CommitValue();
			}
			this.isHidden = true;
			base.OnHidden();
		}

		#endregion Signal Handlers

		#region IClosable

		/// <summary>
		/// Disposable holds every event subscription, the buttons, the reactor and the theme
		/// provider, so one call releases all of them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion IClosable




		public void SetCssStyle()
		{
			var engine = new VariableSubstitutionEngine();

			// Chooses the slider CSS by GTK version. The older node-less selectors apply up to 3.18
			// and the node-based sheet is used otherwise, as set by the mappings below.
			engine.Define("slider", new List<VariableMapping>
			{
				new VariableMapping
				(
					lastValidVersion: new GtkVersion(3, 18),
					value: LegacySliderStyleSheet
				),
				new VariableMapping
				(
					lastValidVersion: null,
					value: SliderStyleSheet
				)
			});


			// The provider receives the main sheet together with the engine that supplies the
			// $slider choice.
			var themer = new GarraRioViews.ThemeCssProvider(StyleSheet, engine);


			// The slider needs the velbebex_slider class for either slider sheet to match it.
			themer.ThemeWidget
			(
				w: this.slider,
				cssClasses: new[]
				{
					"velbebex_slider"
				},
				suppressDefaultClasses: false
			);

			themer.ApplyThemeToWidgetTree
			(
				CalcEntryBorderBox,
				new[]
				{
					"velbebex_calculator_font_size"
				}
			);

			var basiccaplbclasses = new[]
			{
				"fc_slider_label", "velbebex_medium_text"
			};
			themer.ApplyThemeToWidgetTree(this.sliderMinLabel, basiccaplbclasses);
			themer.ApplyThemeToWidgetTree(this.sliderMaxLabel, basiccaplbclasses);

			var basiclbclasses = new[]
			{
				"fc_calcbutton", "velbebex_calculator_font_size"
			};

			// The digit, sign and separator buttons get fc_calcbutton through their widget trees
			// so the state colors also reach their child labels.
			foreach (var widget in new Widget[] { this.button0, this.button1, this.button2, this.button3, this.button4, this.button5, this.button6, this.button7, this.button8, this.button9, this.negateButton, this.dotButton })
			{
				themer.ApplyThemeToWidgetTree(widget, basiclbclasses);
			}

			themer.ThemeWidget
			(
				w: this.backspaceButton,
				cssClasses: new[]
				{
					"fc_calcbutton", "velbebex_calculator_font_size"
				},
				suppressDefaultClasses: false
			);

			// Starts the entry with the no-error border until SetErrorStyle sees the view model's
			// errors.
			if (this.CalcEntryBorderBox.StyleContext.HasClass("has-no-error-border") == false)
			{
				this.CalcEntryBorderBox.StyleContext.AddClass("has-no-error-border");
			}


			Disposable.Add(themer);
		}
	}
}
