/*
 * Renders the indicators on/off setting. Row 0 holds a localized label with a context-help button
 * beside it, and below them a two-button panel bound to the view model spans both columns. The Off
 * button runs the disable command and is tied to IndicatorsDisabled; the On button runs the enable
 * command and is tied to IndicatorsEnabled. Labels, buttons, bindings and the CSS provider all go
 * into one CompositeDisposable released on Dispose.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.Measurements;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;


namespace GarraRioViews
{
	internal sealed class MeasurementsIndicatorsView : Grid
	{
		private readonly MeasurementsIndicatorsEnabledViewModel viewModel;

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public MeasurementsIndicatorsView(MeasurementsIndicatorsEnabledViewModel viewModel)
		{
			this.viewModel = viewModel;

			Initialise();
		}

		/// <summary>
		/// Themes the label with the given provider and registers both the label and its
		/// localization binding for disposal, so the caller only attaches it.
		/// </summary>
		private Label GetLabel(ThemedCssProviderBase themedCssProvider)
		{
			var choicesLabel = new Label
			{
				Halign = Align.Start
			};

			disposables.Add(choicesLabel.Localize(() => choicesLabel.Text, "CommonTerms.Indicators"));

			themedCssProvider.ThemeWidget(choicesLabel);

			disposables.Add(choicesLabel);

			return choicesLabel;
		}

		private void Initialise()
		{
			MarginBottom = 15;
			Vexpand = false;
			Hexpand = true;
			Halign = Align.Start;
			ColumnHomogeneous = false;

			var provider = new ThemedCssProvider();

			// The provider is created before the label so GetLabel can theme with it.
			Label choicesLabel = GetLabel(provider);

			disposables.Add(provider);

			var contextHelpButton = new ContextHelpButton("ContextHelp.MeasurementIndicators",
				"IconsImages.General_InfoButton_alpha_40x40",
				viewModel.MeasurementIndicatorsKnowledgeBaseLink)
			{
				Halign = Align.Start,
				Hexpand = true,
				Valign = Align.End,
				MarginLeft = 8
			};

			disposables.Add(contextHelpButton);

			const int buttonHeight = 22;

			var tickGrid = new ButtonPanel<MeasurementsIndicatorsEnabledViewModel>(viewModel)
			{
				Halign = Align.Start,
				Hexpand = true,
				Valign = Align.End,
				HeightRequest = buttonHeight, 
				WidthRequest = 124,
				MarginTop = 5,
				ColumnHomogeneous = true
			};

			disposables.Add(tickGrid);

			// Each returned button also gets buttonHeight, matching the panel. The two calls
			// differ in command, bound property, label key and the pair of booleans after the
			// first -1.
			tickGrid.CreateButton(viewModel.DisableIndicatorsCommand, vm => vm.IndicatorsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = buttonHeight;

			tickGrid.CreateButton(viewModel.EnableIndicatorsCommand, vm => vm.IndicatorsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = buttonHeight;

			// The label and help button sit side by side in row 0, and the button panel spans both
			// columns of row 1.
			Attach(choicesLabel, 0, 0, 1, 1);
			Attach(contextHelpButton, 1, 0, 1, 1);
			Attach(tickGrid, 0, 1, 2, 1);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposables?.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
