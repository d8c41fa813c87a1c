/*
 * Shows one persistence saturation value as a localized label above a plus/minus group that wraps
 * a calculator entry. The entry edits the view model's current value within its range. Clicking
 * the entry area with the primary button opens the calculator popup, while the minus and plus
 * buttons run the view model's down and up commands. The label and the plus/minus group are shown
 * only while the view model reports the option as available. The constructor builds the widgets,
 * binds them, and then calls Invalidate, in that order.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Persistence;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Persistence
{
	public class PersistenceSaturationView : VBox
	{
		private readonly PersistenceSaturationViewModel viewModel;
		private Label valueLabel;
		private PlusMinusGroup plusMinusWidget;
		private CalculatorEntry<PersistenceSaturationViewModel> valueCalculatorEntry;
		private EventBox valueLabelBox;
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable ();
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer> (VelbebexIoC.DefaultInstanceName);


		/// <summary>
		/// The base VBox is created non-homogeneous with zero spacing, so the single root grid
		/// packed into it decides the layout.
		/// </summary>
		public PersistenceSaturationView (PersistenceSaturationViewModel vm) : base (false, 0)
		{
			this.viewModel = vm;
			this.BuildView ();
			this.BindWidgets ();
			this.viewModel.Invalidate ();
		}


		private void BuildView ()
		{
			this.Valign = Align.Center;
			this.Vexpand = false;
			this.Halign = Align.Fill;
			this.Hexpand = true;
			this.MarginTop = 15;

			this.valueLabel = new Label
			{
				Valign = Align.Start,
				Halign = Align.Start,
				Hexpand = true,
				HeightRequest = 15,
				MarginBottom = 5,
			};

			// The entry formats the value with 0 SI decimal places and 2 significant figures, and
			// both formatters receive the localized string for the same CommonTerms key. The final
			// PositionType.Bottom and false are passed on to the entry unchanged.
			this.valueCalculatorEntry = new CalculatorEntry<PersistenceSaturationViewModel> (
				this.viewModel,
				vm => vm.CurrentValue,
				vm => vm.Range,
				NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces (() => 0, this.localizer.GetString ("CommonTerms.--.--")),
				NumberFormatSignificantFigures.CreateSignificantFigures (() => 2, this.localizer.GetString ("CommonTerms.--.--")),
				PositionType.Bottom,
				false);
			this.compositeDisposable.Add (this.valueCalculatorEntry);

			this.valueLabelBox = new EventBox
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true,
			};
			this.valueLabelBox.Add (this.valueCalculatorEntry);
			// The entry sits inside an EventBox so that button releases over it can be caught here
			// and used to open the popup.
			this.valueLabelBox.ButtonReleaseEvent += this.OnValueLabelReleaseEvent;

			// The event box is wrapped in a second EventBox that fills vertically, and that
			// wrapper becomes the centre of the plus/minus group. The group's height is fixed at
			// 22.
			this.plusMinusWidget = new PlusMinusGroup (new EventBox { Child = this.valueLabelBox, Valign = Align.Fill }, this.viewModel.DownCommand, this.viewModel.UpCommand, UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
			{
				HeightRequest = 22,
				Halign = Align.Fill,
				Hexpand = true,
			};
			this.compositeDisposable.Add (this.plusMinusWidget);

			ThemedCssProvider themedCssProvider = new ThemedCssProvider ();
			this.compositeDisposable.Add (themedCssProvider);
			themedCssProvider.ThemeWidget (this.valueLabel);
			themedCssProvider.ThemeWidget (this.valueCalculatorEntry);
			this.valueLabel.StyleContext.AddClass ("velbebex_medium_font_size");

			Grid rootPanel = new Grid
			{
				Halign = Align.Fill,
				Valign = Align.Center,
				ColumnHomogeneous = true,
			};
			rootPanel.Attach (this.valueLabel, 0, 0, 1, 1);
			rootPanel.Attach (this.plusMinusWidget, 0, 1, 1, 1);
			this.PackStart (rootPanel, true, true, 0);
		}


		/// <summary>
		/// A release of any button other than 1 returns without action, so only the primary button
		/// opens the calculator popup.
		/// </summary>
		private void OnValueLabelReleaseEvent (object sender, ButtonReleaseEventArgs e)
		{
			if (e.Event.Button != 1)
				return;

			this.valueCalculatorEntry.ShowPopup ();
		}


		private void BindWidgets ()
		{
			this.compositeDisposable.Add (this.valueLabel.Localize ("Persistence.SaturationOptionLabel"));
			// Both bindings track IsAvailable, so the label and its editing controls always hide
			// or show together.
			this.compositeDisposable.Add (this.valueLabel.AttachPropertyUp (this.viewModel, () => this.valueLabel.Visible, () => this.viewModel.IsAvailable));
			this.compositeDisposable.Add (this.plusMinusWidget.AttachPropertyUp (this.viewModel, () => this.plusMinusWidget.Visible, () => this.viewModel.IsAvailable));
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// The handler is detached by hand because it was added with += rather than through
				// the composite.
				this.valueLabelBox.ButtonReleaseEvent -= this.OnValueLabelReleaseEvent;
				this.compositeDisposable.Dispose ();
			}

			base.Dispose (disposing);
		}
	}
}
