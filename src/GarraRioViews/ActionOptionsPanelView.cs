/*
 * Puts together the options panel for a single action. A shared view locator resolves a child view
 * for each of the action's sub-view-models: enable, remove, name, event selection, event options,
 * callbacks and external code. These children are laid out in a three-column grid placed inside a
 * themed slider that becomes the panel's content. The panel title comes from a localized header,
 * and the content text follows the view model's channel name. The constructor runs BuildView, then
 * BindWidgets, then Invalidate.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using System.Reactive.Disposables;

namespace GarraRioViews
{
	internal sealed class ActionOptionsPanelView : OptionsPanelViewBase<ActionOptionsPanelViewModel>
	{
		private readonly ActionOptionsPanelViewModel viewModel;
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> (VelbebexIoC.DefaultInstanceName);
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable ();


		public ActionOptionsPanelView (ActionOptionsPanelViewModel vm) : base (vm, false)
		{
			this.viewModel = vm;

			this.BuildView ();
			this.BindWidgets ();
			this.viewModel.Invalidate ();
		}


		private void BuildView ()
		{
			Grid optionsGrid = new Grid
			{
				MarginTop = 10,
				MarginLeft = 9,
				MarginRight = 1,
				Valign = Align.Start,
				Halign = Align.Fill,
				Hexpand = false,
				Vexpand = true,
				ColumnHomogeneous = true,
			};

			// The enable and remove views share row 0. Giving them margins of 4 on their facing
			// sides leaves 8 pixels between them.
			Widget actionEnablesCtrl = this.viewLocator.CreateView (this.viewModel.ActionEnabledViewModel.GetType (), this.viewModel.ActionEnabledViewModel) as Widget;
			if (actionEnablesCtrl != null)
				actionEnablesCtrl.MarginRight = 4;

			Widget actionRemovesCtrl = this.viewLocator.CreateView (this.viewModel.ActionRemoveViewModel.GetType (), this.viewModel.ActionRemoveViewModel) as Widget;
			if (actionRemovesCtrl != null)
				actionRemovesCtrl.MarginLeft = 4;

			Widget actionNameCtrl = this.viewLocator.CreateView (this.viewModel.ActionNameViewModel.GetType (), this.viewModel.ActionNameViewModel) as Widget;
			Widget actionEventsSelectionCtrl = this.viewLocator.CreateView (this.viewModel.ActionEventsSelectionViewModel.GetType (), this.viewModel.ActionEventsSelectionViewModel) as Widget;
			Widget actionEventOptionsCtrl = this.viewLocator.CreateView (this.viewModel.ActionEventOptionsViewModel.GetType (), this.viewModel.ActionEventOptionsViewModel) as Widget;
			Widget actionCallbacksCtrl = this.viewLocator.CreateView (this.viewModel.ActionCallbacksViewModel.GetType (), this.viewModel.ActionCallbacksViewModel) as Widget;
			Widget actionAllowExternalCodeCtrl = this.viewLocator.CreateView (this.viewModel.ActionAllowExternalCodeViewModel.GetType (), this.viewModel.ActionAllowExternalCodeViewModel) as Widget;

			// If the remove, name, events selection, event options, callbacks or external code
			// view does not resolve to a Widget, the method returns here. In that case no grid or
			// slider is attached, and the panel is left without content.
			if (actionRemovesCtrl == null || actionNameCtrl == null || actionEventsSelectionCtrl == null || actionEventOptionsCtrl == null || actionCallbacksCtrl == null || actionAllowExternalCodeCtrl == null)
				return;

			// Row 0 is split 2:1 between the enable and remove views. Rows 1 through 5 each hold
			// one view spanning all three columns.
			optionsGrid.Attach (actionEnablesCtrl, 0, 0, 2, 1);
			optionsGrid.Attach (actionRemovesCtrl, 2, 0, 1, 1);
			optionsGrid.Attach (actionNameCtrl, 0, 1, 3, 1);
			optionsGrid.Attach (actionEventsSelectionCtrl, 0, 2, 3, 1);
			optionsGrid.Attach (actionEventOptionsCtrl, 0, 3, 3, 1);
			optionsGrid.Attach (actionCallbacksCtrl, 0, 4, 3, 1);
			optionsGrid.Attach (actionAllowExternalCodeCtrl, 0, 5, 3, 1);

			ThemedSlider slider = new ThemedSlider (true, false, false) { Halign = Align.Fill, Valign = Align.Fill, Hexpand = false, Vexpand = true, MarginBottom = 10, MarginRight = 1 };

			this.compositeDisposable.Add (optionsGrid);
			this.compositeDisposable.Add (actionNameCtrl);
			this.compositeDisposable.Add (actionEventsSelectionCtrl);
			this.compositeDisposable.Add (actionEventOptionsCtrl);
			this.compositeDisposable.Add (actionAllowExternalCodeCtrl);
			this.compositeDisposable.Add (slider);

			// The grid goes into the slider through a viewport, so it can be scrolled when it is
			// taller than the panel.
			slider.AddWithViewport (optionsGrid);
			this.SetContent (slider);
			this.ShowAll ();
		}


		private void BindWidgets ()
		{
			// Passing "" to string.Format fills the header's placeholder with an empty string. For
			// example, a header of "Action {0}" would become "Action ".
			this.compositeDisposable.Add (this.Localize (() => this.Title, "Actions.ActionHeader", x => string.Format (x, "")));
			// Every change to ChannelName is pushed into ContentText through this binding, which
			// is kept until the composite is disposed.
			this.compositeDisposable.Add (this.viewModel.AttachMethodUp (() => this.viewModel.ChannelName, x => this.ContentText = x));
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing)
				this.compositeDisposable.Dispose ();

			base.Dispose (disposing);
		}
	}
}
