/*
 * Builds a vertical panel with a caption and an Off/On pair of buttons that switch phase rulers
 * off or on. A ButtonPanel bound to the view model creates the buttons: Off runs Disable and
 * reflects Disabled, while On runs Enable and reflects Enabled. Once the widgets exist, the
 * caption is localized from a resource key and given a themed font size. Invalidate is called
 * after construction so the buttons show the view model's current state.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Rulers.Phase;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersEnabledOptionView : VBox
	{
		private readonly PhaseRulersEnabledOptionViewModel viewModel;
		private readonly CompositeDisposable disposables;
		/// <summary>
		/// Created in InitialiseRulersEnabledDisabledSwitch and released through disposables.
		/// </summary>
		private ButtonPanel<PhaseRulersEnabledOptionViewModel> radioButtons;

		#region User Interface widgets

		private Label lblCaption;

		#endregion

		#region Constructor

		public PhaseRulersEnabledOptionView(PhaseRulersEnabledOptionViewModel viewModel)
		{
			this.viewModel = viewModel;
			disposables = new CompositeDisposable();
			Initialise();
			viewModel.Invalidate();
		}

		#endregion

		#region Private methods

		private void Initialise()
		{
			InitialiseSelf();
			InitialiseRulersEnabledDisabledSwitch();
			// RegisterBindings and ConfigureWidgetAppearance both use lblCaption, which exists
			// only after the switch has been initialised.
			RegisterBindings();
			ConfigureWidgetAppearance();
		}

		private void ConfigureWidgetAppearance()
		{
			//use themed style for label
			var themedCssProvider = new ThemedCssProvider();
			disposables.Add(themedCssProvider);
			themedCssProvider.ThemeWidget(lblCaption, "velbebex_medium_font_size", false);
		}

		private void InitialiseSelf()
		{
			Homogeneous = false;
			Valign = Align.Start;
		}

		private void RegisterBindings()
		{
			var disposable = lblCaption.Localize("Rulers.PhaseRulersEnabled", false);
			disposables.Add(disposable);
		}
		
		private void InitialiseRulersEnabledDisabledSwitch()
		{
			lblCaption = new Label();
			disposables.Add(lblCaption);
			lblCaption.HeightRequest = 22;
			lblCaption.Halign = Align.Start;
			lblCaption.MarginTop = 5;
			lblCaption.MarginLeft = 10;
			Add(lblCaption);

			radioButtons = new ButtonPanel<PhaseRulersEnabledOptionViewModel>(viewModel) { Hexpand = true, Halign = Align.Start, Valign = Align.Start, MarginLeft = 10 };
			disposables.Add(radioButtons);
			Add(radioButtons);
			// The two CreateButton calls differ only in command, state expression and caption key,
			// and in the fifth and sixth boolean arguments, which are swapped between them.
			var off = radioButtons.CreateButton(viewModel.Disable, vm => vm.Disabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
			disposables.Add(off);
			// Both buttons get the same 64 by 22 size request, so the pair lines up.
			off.HeightRequest = 22;
			off.WidthRequest = 64;
			var on = radioButtons.CreateButton(viewModel.Enable, vm => vm.Enabled, "CommonTerms.On", -1, false, true, -1, -1, false, true);
			disposables.Add(on);
			on.HeightRequest = 22;
			on.WidthRequest = 64;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				disposables.Dispose();

			base.Dispose(disposing);
		}
		#endregion
	}
}
