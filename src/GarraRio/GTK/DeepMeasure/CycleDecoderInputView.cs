/*
 * Builds the deep-measure cycle decoder input panel as a one-column grid with three stacked rows:
 * a source picker, a threshold and hysteresis row, and a rise/fall threshold choice. The threshold
 * and hysteresis values each use a calculator entry inside an event box, so a click opens its
 * popup. That event box sits in a plus/minus group wired to the view model's decrease and increase
 * actions. Widgets, bindings and the CSS provider created along the way go into one
 * CompositeDisposable, which Dispose releases after removing the two click handlers.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using Velbebex.MVVM.Base;
using Gtk;
using System.Collections.ObjectModel;
using GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRioViews;
using CalculatorCommitModel = GarraRio.GTK.Controls.CalculatorCommitModel;

namespace GarraRio.GTK.DeepMeasure
{
	public class CycleDecoderInputView : Grid
	{
		/// <summary>
		/// A single view model shared by every section. It is cast to
		/// ThresholdDecoderInputViewModel for the entries and plus/minus actions, and is also
		/// handed directly to the source picker.
		/// </summary>
		private readonly CycleDecoderInputViewModel viewModel;
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
		/// <summary>
		/// Created in BuildLayout before any section is built, because CreateHeaderLabel themes
		/// each label through it.
		/// </summary>
		private GarraRio.GTK.Helpers.Theme.ThemedCssProvider cssProvider;
		/// <summary>
		/// Collects what this view creates so that one Dispose call releases all of it.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		private GarraRio.GTK.Controls.CalculatorEntry<ThresholdDecoderInputViewModel> thresholdEntry;
		private GarraRio.GTK.Controls.PlusMinusGroup thresholdPlusMinus;
		private Gtk.EventBox thresholdEventBox;
		private GarraRio.GTK.Controls.CalculatorEntry<ThresholdDecoderInputViewModel> hysteresisEntry;
		private GarraRio.GTK.Controls.PlusMinusGroup hysteresisPlusMinus;
		private Gtk.EventBox hysteresisEventBox;
		private GarraRio.GTK.Controls.MultiState.MultiStateListRow<CycleDecoderInputViewModel> riseFallThresholdRow;
		/// <summary>
		/// Both formats are handed to the threshold and hysteresis entries, so they must exist
		/// before BuildLayout runs.
		/// </summary>
		private readonly INumberFormatSiDecimalPlaces decimalPlacesFormat;
		private readonly INumberFormatSignificantFigures significantFiguresFormat;

		public CycleDecoderInputView(CycleDecoderInputViewModel viewModel)
		{
			// Order matters here. The formats come first because the entries take them. Layout
			// comes next, then the bindings, which read the plus/minus fields assigned in
			// BuildLayout and would find them null if run earlier. The lambdas fix precision at 2
			// SI decimal places and 4 significant figures, each with the same localized fallback
			// text.
			this.decimalPlacesFormat = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 2, this.localizer.GetString("CommonTerms.--.--"));
			this.significantFiguresFormat = NumberFormatSignificantFigures.CreateSignificantFigures(() => 4, this.localizer.GetString("CommonTerms.--.--"));
			this.viewModel = viewModel;
			this.BuildLayout();
			this.BindSensitivity();
			base.ShowAll();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		/// <summary>
		/// Stacks the three sections in rows 0, 1 and 2 of a single homogeneous column that fills
		/// the available width.
		/// </summary>
		private void BuildLayout()
		{
			base.Hexpand = true;
			base.Halign = Align.Fill;
			base.ColumnHomogeneous = true;
			base.ColumnSpacing = 14U;
			// Must be assigned before the Create* calls below, which theme their header labels
			// through it.
			this.cssProvider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
			this.disposables.Add((System.IDisposable)this.cssProvider);
			Gtk.Widget widget = this.CreateSourceSection();
			Gtk.Widget thresholdRow = this.CreateThresholdHysteresisSection();
			Gtk.Widget widget2 = this.CreateRiseFallSection();
			base.Attach(widget, 0, 0, 1, 1);
			base.Attach(thresholdRow, 0, 1, 1, 1);
			base.Attach(widget2, 0, 2, 1, 1);
		}

		/// <summary>
		/// Puts a header label above the analog source picker. The picker gets the shared view
		/// model with the arguments 4 and false, and is disposed with this view.
		/// </summary>
		private Gtk.Widget CreateSourceSection()
		{
			VBox vBox = new VBox()
			{
				MarginTop = 15
			};
			Gtk.Widget widget = this.CreateHeaderLabel("CommonTerms.Source");
			((Box)vBox).PackStart(widget, true, true, 0U);
			GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource.AnalogDecoderInputView analogDecoderInputView = new GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource.AnalogDecoderInputView(this.viewModel, 4, false)
			{
				MarginTop = 5
			};
			this.disposables.Add((System.IDisposable)analogDecoderInputView);
			((Box)vBox).PackStart((Gtk.Widget)analogDecoderInputView, true, true, 0U);
			return (Gtk.Widget)vBox;
		}

		private Gtk.Widget CreateThresholdHysteresisSection()
		{
			HBox hBox = new HBox()
			{
				MarginTop = 15,
				Homogeneous = false, // equal halves were wider than the panel
				Halign = Align.Fill,
				Spacing = 6
			};
			Gtk.Widget widget = this.CreateThresholdSection();
			((Box)hBox).PackStart(widget, true, true, 0U);
			Gtk.Widget widget2 = this.CreateHysteresisSection();
			((Box)hBox).PackStart(widget2, true, true, 0U);
			return (Gtk.Widget)hBox;
		}

		private Gtk.Widget CreateRiseFallSection()
		{
			VBox vBox = new VBox()
			{
				MarginTop = 15,
				Valign = Align.Start
			};
			Gtk.Widget widget = this.CreateHeaderLabel("DeepMeasure.RiseFallTimeThreshold");
			((Box)vBox).PackStart(widget, true, true, 0U);
			// Horizontal multi-state row whose selection binds to SelectedRiseFallThreshold and
			// whose options bind to AvailableRiseFallThresholds. It is sized at 126 by 22 pixels
			// and left-aligned instead of stretched.
			this.riseFallThresholdRow = new GarraRio.GTK.Controls.MultiState.MultiStateListRow<CycleDecoderInputViewModel>(this.viewModel, (System.Linq.Expressions.Expression<System.Func<CycleDecoderInputViewModel, string>>)((CycleDecoderInputViewModel vm) => vm.SelectedRiseFallThreshold), (System.Linq.Expressions.Expression<System.Func<CycleDecoderInputViewModel, ObservableCollection<string>>>)((CycleDecoderInputViewModel vm) => vm.AvailableRiseFallThresholds), null, null, GarraRio.GTK.Controls.MultiState.MultiStateListOrientation.Horizontal, null, true, -1, -1, -1, true, true, 0)
			{
				Halign = Align.Start,
				Hexpand = false,
				Valign = Align.Center,
				MarginTop = 5,
				RowHeight = 22,
				WidthRequest = 126
			};
			this.disposables.Add((System.IDisposable)this.riseFallThresholdRow);
			((Box)vBox).PackStart((Gtk.Widget)this.riseFallThresholdRow, true, true, 0U);
			return (Gtk.Widget)vBox;
		}

		/// <summary>
		/// Builds the header, then the threshold entry inside a full-size event box, then places
		/// that box in a plus/minus group whose buttons call DecreaseThreshold and
		/// IncreaseThreshold.
		/// </summary>
		private Gtk.Widget CreateThresholdSection()
		{
			VBox vBox = new VBox();
			Gtk.Widget widget = this.CreateHeaderLabel("SerialDecoding.Threshold");
			widget.MarginTop = 2;
			widget.MarginBottom = 2;
			((Box)vBox).PackStart(widget, true, true, 0U);
			// Binds the entry to Threshold and bounds it by ThresholdRange, formatting with the
			// shared decimal-place and significant-figure formats.
			this.thresholdEntry = new GarraRio.GTK.Controls.CalculatorEntry<ThresholdDecoderInputViewModel>(this.viewModel, (System.Linq.Expressions.Expression<System.Func<ThresholdDecoderInputViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>>)((ThresholdDecoderInputViewModel vm) => vm.Threshold), (System.Linq.Expressions.Expression<System.Func<ThresholdDecoderInputViewModel, Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>>>)((ThresholdDecoderInputViewModel vm) => vm.ThresholdRange), this.decimalPlacesFormat, this.significantFiguresFormat, PositionType.Bottom, false, null, false, default(CalculatorCommitModel));
			this.thresholdEntry.DontCropLeft();
			this.disposables.Add((System.IDisposable)this.thresholdEntry);
			// The event box fills its cell, so releasing the mouse anywhere over the entry opens
			// the calculator popup through OnThresholdEventBoxButtonRelease. Dispose removes this
			// handler again.
			this.thresholdEventBox = new Gtk.EventBox()
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true
			};
			((Container)this.thresholdEventBox).Add((Gtk.Widget)this.thresholdEntry);
			((Gtk.Widget)this.thresholdEventBox).ButtonReleaseEvent += new ButtonReleaseEventHandler(this.OnThresholdEventBoxButtonRelease);
			this.thresholdPlusMinus = new GarraRio.GTK.Controls.PlusMinusGroup(this.thresholdEventBox, ((ThresholdDecoderInputViewModel)this.viewModel).DecreaseThreshold, ((ThresholdDecoderInputViewModel)this.viewModel).IncreaseThreshold, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.ButtonWidth, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
			{
				HeightRequest = 22,
				Halign = Align.Fill,
				Hexpand = true,
				MarginTop = 5
			};
			this.disposables.Add((System.IDisposable)this.thresholdPlusMinus);
			((Box)vBox).PackStart((Gtk.Widget)this.thresholdPlusMinus, true, true, 0U);
			return (Gtk.Widget)vBox;
		}

		private void OnThresholdEventBoxButtonRelease(object sender, ButtonReleaseEventArgs args)
		{
			this.thresholdEntry.ShowPopup();
		}

		/// <summary>
		/// Follows the threshold pattern on a grid instead of a box. The header sits at column 0,
		/// row 0, and a context help button at column 1, row 0. The plus/minus group spans both
		/// columns on row 1.
		/// </summary>
		private Gtk.Widget CreateHysteresisSection()
		{
			Grid grid = new Grid();
			this.disposables.Add((System.IDisposable)grid);
			Gtk.Widget widget = this.CreateHeaderLabel("SerialDecoding.Hysteresis");
			grid.Attach(widget, 0, 0, 1, 1);
			this.hysteresisEntry = new GarraRio.GTK.Controls.CalculatorEntry<ThresholdDecoderInputViewModel>(this.viewModel, (System.Linq.Expressions.Expression<System.Func<ThresholdDecoderInputViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>>)((ThresholdDecoderInputViewModel vm) => vm.Hysteresis), (System.Linq.Expressions.Expression<System.Func<ThresholdDecoderInputViewModel, Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>>>)((ThresholdDecoderInputViewModel vm) => vm.HysteresisRange), this.decimalPlacesFormat, this.significantFiguresFormat, PositionType.Bottom, false, null, false, default(CalculatorCommitModel));
			this.hysteresisEntry.DontCropLeft();
			this.disposables.Add((System.IDisposable)this.hysteresisEntry);
			this.hysteresisEventBox = new Gtk.EventBox()
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true
			};
			((Container)this.hysteresisEventBox).Add((Gtk.Widget)this.hysteresisEntry);
			((Gtk.Widget)this.hysteresisEventBox).ButtonReleaseEvent += new ButtonReleaseEventHandler(this.OnHysteresisEventBoxButtonRelease);
			this.hysteresisPlusMinus = new GarraRio.GTK.Controls.PlusMinusGroup(this.hysteresisEventBox, ((ThresholdDecoderInputViewModel)this.viewModel).DecreaseHysteresis, ((ThresholdDecoderInputViewModel)this.viewModel).IncreaseHysteresis, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.ButtonWidth, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
			{
				HeightRequest = 22,
				Halign = Align.Fill,
				Hexpand = true,
				MarginTop = 5
			};
			this.disposables.Add((System.IDisposable)this.hysteresisPlusMinus);
			grid.Attach((Gtk.Widget)this.hysteresisPlusMinus, 0, 1, 2, 1);
			// The help button is wrapped in an expanding horizontal box with a left margin of 10,
			// so it sits just right of the header instead of being stretched itself.
			GarraRio.GTK.Controls.ContextHelpButton contextHelpButton = new GarraRio.GTK.Controls.ContextHelpButton("ContextHelp.SerialDecodingHysteresis", "IconsImages.General_InfoButton_alpha_40x40", "")
			{
				Halign = Align.Start,
				Hexpand = false,
				Vexpand = false
			};
			Gtk.Box box = new Gtk.Box(Orientation.Horizontal, 0);
			((Container)box).Add((Gtk.Widget)contextHelpButton);
			Gtk.Box box2 = box;
			((Gtk.Widget)box2).Hexpand = true;
			((Gtk.Widget)box2).MarginLeft = 10;
			this.disposables.Add((System.IDisposable)contextHelpButton);
			grid.Attach((Gtk.Widget)box2, 1, 0, 1, 1);
			return (Gtk.Widget)grid;
		}

		private void OnHysteresisEventBoxButtonRelease(object sender, ButtonReleaseEventArgs args)
		{
			this.hysteresisEntry.ShowPopup();
		}

		/// <summary>
		/// Creates a left-aligned label whose text comes from the resource key. The label and its
		/// localization binding are both disposed with the view. The label is themed through
		/// cssProvider, which must already be assigned.
		/// </summary>
		private Gtk.Widget CreateHeaderLabel(string resourceKey)
		{
			Gtk.Label label = new Gtk.Label()
			{
				Xalign = 0f
			};
			this.disposables.Add((System.IDisposable)label);
			this.disposables.Add(GLibLocalizationExtensions.Localize(label, resourceKey, false));
			this.cssProvider.ThemeWidget((Gtk.Widget)label);
			return (Gtk.Widget)label;
		}

		/// <summary>
		/// Ties each plus/minus group's Sensitive property to ThresholdEnabled or
		/// HysteresisEnabled, then applies the current values directly so the groups' sensitivity
		/// is set right away.
		/// </summary>
		private void BindSensitivity()
		{
			this.disposables.Add(WidgetBindingSpecExtensions.AttachPropertyUp<bool>((Gtk.Widget)this.thresholdPlusMinus, (ViewModelBase)this.viewModel, (System.Linq.Expressions.Expression<Func<bool>>)(() => this.thresholdPlusMinus.Sensitive), (System.Linq.Expressions.Expression<Func<object>>)(() => this.viewModel.ThresholdEnabled)));
			this.disposables.Add(WidgetBindingSpecExtensions.AttachPropertyUp<bool>((Gtk.Widget)this.hysteresisPlusMinus, (ViewModelBase)this.viewModel, (System.Linq.Expressions.Expression<Func<bool>>)(() => this.hysteresisPlusMinus.Sensitive), (System.Linq.Expressions.Expression<Func<object>>)(() => this.viewModel.HysteresisEnabled)));
			SensitivityExtensions.SetSensitive(this.thresholdPlusMinus, ((ThresholdDecoderInputViewModel)this.viewModel).ThresholdEnabled);
			SensitivityExtensions.SetSensitive(this.hysteresisPlusMinus, ((ThresholdDecoderInputViewModel)this.viewModel).HysteresisEnabled);
		}

		/// <summary>
		/// Detaches both button-release handlers first, then disposes everything collected in
		/// disposables, and only then lets the Grid base dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				((Gtk.Widget)this.thresholdEventBox).ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.OnThresholdEventBoxButtonRelease);
				((Gtk.Widget)this.hysteresisEventBox).ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.OnHysteresisEventBoxButtonRelease);
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
