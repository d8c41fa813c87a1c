/*
 * Builds a vertical panel with a caption and an Off/On pair of buttons that turns ruler wrapping
 * off or on. A ButtonPanel bound to the view model creates both buttons: Off runs DisableWrap and
 * reflects IsWrapDisabled, while On runs EnableWrap and reflects IsWrapEnabled. Bindings then
 * localize the caption and tie the panel's Sensitive to IsEnabled, after which a themed font size
 * is applied to the caption. Invalidate runs after construction so the buttons and sensitivity
 * show the current state.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Rulers.Phase;
using GarraRio.GTK.Api;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersWrapOptionView : VBox
	{
		private readonly PhaseRulersWrapOptionViewModel viewModel;
		private readonly CompositeDisposable disposables;
		/// <summary>
		/// Holds both wrap buttons. It is created in InitialiseRulersWrapCheckBox and released
		/// through disposables.
		/// </summary>
		private ButtonPanel<PhaseRulersWrapOptionViewModel> radioButtons;

		#region User Interface widgets

		private Label lblCaption;

		#endregion

		#region Constructor

		public PhaseRulersWrapOptionView(PhaseRulersWrapOptionViewModel viewModel)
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
			InitialiseRulersWrapCheckBox();
			// RegisterBindings and ConfigureWidgetAppearance both need lblCaption, which
			// InitialiseRulersWrapCheckBox creates, so this order must hold.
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
			disposables.Add(lblCaption.Localize(TextResources.Captions.Rulers.Wrap, true));
			disposables.Add(
				this.AttachPropertyUp(viewModel, Expr(() => Sensitive), vm => vm.IsEnabled));
		}

		private void InitialiseRulersWrapCheckBox()
		{
			lblCaption = new Label();
			disposables.Add(lblCaption);
			lblCaption.HeightRequest = 22;
			lblCaption.Halign = Align.Start;
			lblCaption.MarginTop = 10;
			lblCaption.MarginLeft = 10;
			Add(lblCaption);

			radioButtons = new ButtonPanel<PhaseRulersWrapOptionViewModel>(viewModel) { Hexpand = true, Halign = Align.Start, Valign = Align.Start, MarginLeft = 10 };
			disposables.Add(radioButtons);
			Add(radioButtons);
			// The Off and On calls differ only in command, state expression and caption key, and
			// in the swapped fifth and sixth boolean arguments.
			var off = radioButtons.CreateButton(viewModel.DisableWrap, vm => vm.IsWrapDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
			disposables.Add(off);
			off.HeightRequest = 22;
			off.WidthRequest = 64;
			var on = radioButtons.CreateButton(viewModel.EnableWrap, vm => vm.IsWrapEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true);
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
