/*
 * Lays out the persistence options as six rows in a single grid. Each row is the view resolved for
 * one persistence sub-view-model: preset, data hold, decay ticks, saturation, decayed intensity
 * and line drawing. Every resolved view is tracked in a CompositeDisposable, which is released on
 * dispose. There is no binding step; the constructor builds the view and then calls Invalidate.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Persistence;
using System.Reactive.Disposables;

namespace GarraRioViews
{
	internal sealed class PersistenceOptionsPanelView : Grid
	{
		private readonly PersistenceOptionsPanelViewModel viewModel;
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> (VelbebexIoC.DefaultInstanceName);
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable ();


		public PersistenceOptionsPanelView (PersistenceOptionsPanelViewModel vm)
		{
			viewModel = vm;
			this.BuildView ();
			viewModel.Invalidate ();
		}


		private void BuildView ()
		{
			this.Valign = Align.Fill;
			this.Halign = Align.Fill;
			this.Hexpand = true;
			this.Vexpand = true;

			Grid optionsGrid = new Grid
			{
				MarginTop = 10,
				MarginLeft = 10,
				Valign = Align.Start,
				Halign = Align.Fill,
				Hexpand = true,
				Vexpand = true,
				ColumnHomogeneous = true,
			};
			// Every row starts at column 0. With homogeneous columns, the rows of width 3 fill the
			// full width, and the rows of width 2 take the left two-thirds.
			this.ConfigWidget (this.viewModel.PersistencePreset, 0, 3, ref optionsGrid);
			this.ConfigWidget (this.viewModel.PersistenceDataHold, 1, 3, ref optionsGrid);
			this.ConfigWidget (this.viewModel.PersistenceDecayTicks, 2, 2, ref optionsGrid);
			this.ConfigWidget (this.viewModel.PersistenceSaturation, 3, 2, ref optionsGrid);
			this.ConfigWidget (this.viewModel.PersistenceDecayedIntensity, 4, 2, ref optionsGrid);
			this.ConfigWidget (this.viewModel.PersistenceLineDrawing, 5, 3, ref optionsGrid);
			this.Attach (optionsGrid, 0, 0, 1, 1);
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing)
				this.compositeDisposable.Dispose ();

			base.Dispose (disposing);
		}


		/// <summary>
		/// Resolves a view for the given view model, registers it for disposal and attaches it at
		/// the given row and width. If the locator does not return a Widget, that row is left
		/// empty.
		/// </summary>
		private void ConfigWidget (ViewModelBase ctrlViewModel, int rowIndex, int width, ref Grid optionsGrid)
		{
			Gtk.Widget optionsCtrl = this.viewLocator.CreateView (ctrlViewModel.GetType (), ctrlViewModel) as Widget;
			if (optionsCtrl == null)
				return;

			this.compositeDisposable.Add (optionsCtrl);
			optionsGrid.Attach (optionsCtrl, 0, rowIndex, width, 1);
		}
	}
}
