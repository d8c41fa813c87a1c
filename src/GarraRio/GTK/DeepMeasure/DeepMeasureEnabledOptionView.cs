/*
 * Shows a two-button Off/On panel for deep measure. Each button runs the view model's Disable or
 * Enable action and is tied to its Disabled or Enabled flag, and the panel is disposed together
 * with the view.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.MVVM.Base;
using GarraRioViews;

namespace GarraRio.GTK.DeepMeasure
{
	public class DeepMeasureEnabledOptionView : VBox
	{
		private readonly DeepMeasureEnabledOptionViewModel viewModel;
		private readonly CompositeDisposable disposables;
		private ButtonPanel<DeepMeasureEnabledOptionViewModel> buttonPanel;

		public DeepMeasureEnabledOptionView(DeepMeasureEnabledOptionViewModel viewModel)
		{
			this.viewModel = viewModel;
			this.disposables = new CompositeDisposable();
			this.BuildLayout();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		private void BuildLayout()
		{
			this.ConfigureBox();
			this.CreateButtons();
		}

		private void ConfigureBox()
		{
			base.Homogeneous = false;
			base.Valign = Align.Start;
		}

		/// <summary>
		/// The panel has homogeneous columns, so Off and On get equal widths. Each button's height
		/// is forced to 22 to match the panel's HeightRequest.
		/// </summary>
		private void CreateButtons()
		{
			this.buttonPanel = new ButtonPanel<DeepMeasureEnabledOptionViewModel>(this.viewModel)
			{
				Hexpand = true,
				Halign = Align.Fill,
				Valign = Align.Start,
				HeightRequest = 22,
				ColumnHomogeneous = true
			};
			this.disposables.Add((System.IDisposable)this.buttonPanel);
			((Gtk.Widget)this.buttonPanel.CreateButton(this.viewModel.Disable, (Expression<Func<DeepMeasureEnabledOptionViewModel, bool>>)((DeepMeasureEnabledOptionViewModel vm) => vm.Disabled), "CommonTerms.Off", -1, true, false, -1, -1, false, true)).HeightRequest = 22;
			((Gtk.Widget)this.buttonPanel.CreateButton(this.viewModel.Enable, (Expression<Func<DeepMeasureEnabledOptionViewModel, bool>>)((DeepMeasureEnabledOptionViewModel vm) => vm.Enabled), "CommonTerms.On", -1, false, true, -1, -1, false, true)).HeightRequest = 22;
			base.Add((Gtk.Widget)this.buttonPanel);
		}

		/// <summary>
		/// Releases the button panel through the composite before the base VBox disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
