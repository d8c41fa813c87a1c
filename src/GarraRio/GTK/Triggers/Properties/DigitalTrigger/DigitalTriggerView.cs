/*
 * Stacks the toggle section above the entry section, both created through the view locator from
 * the sub-view models of DigitalTriggerViewModel. The whole grid is shown or hidden as IsVisible
 * changes.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.GTK.Triggers.Properties.DigitalTrigger
{
	public class DigitalTriggerView : Grid
	{
		private readonly DigitalTriggerViewModel _viewModel;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private static readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

		public DigitalTriggerView(DigitalTriggerViewModel vm)
		{
			_viewModel = vm;
			InitView();
			MakeBindings();
			_viewModel.Invalidate();
		}

		private void InitView()
		{
			MarginTop = 5;

			// If the locator yields no Widget for a section, that section is left out and its row
			// stays empty.
			if (ViewLocator.CreateView(_viewModel.DigitalTriggerToggleViewModel.GetType(), _viewModel.DigitalTriggerToggleViewModel) is Widget digitalTriggerToggleView)
			{
				_disposables.Add(digitalTriggerToggleView);
				Attach(digitalTriggerToggleView, 0, 0, 1, 1);
			}

			if (ViewLocator.CreateView(_viewModel.DigitalTriggerEntryViewModel.GetType(), _viewModel.DigitalTriggerEntryViewModel) is Widget digitalTriggerEntryView)
			{
				_disposables.Add(digitalTriggerEntryView);
				Attach(digitalTriggerEntryView, 0, 1, 1, 1);
			}
		}

		private void MakeBindings()
		{
			// Hiding this grid hides both sections together; the binding is disposed along with
			// the child views.
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsVisible, v => Visible = v));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposables.Dispose();
			base.Dispose(disposing);
		}
	}
}
