/*
 * Shows the masks side panel: a 210-pixel-wide column whose ThemedSlider wraps a grid holding the
 * content view created for the view model's Content. Visible follows ShowPanel. Each change of
 * Content clears the grid and disposes the old view before a view is created for the new content.
 * Because NoShowAll is set, a parent's ShowAll leaves the panel's visibility to ShowPanel.
 */
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks;
using Velbebex.MVVM.GTK.Binding;
using System.Linq.Expressions;

namespace GarraRioViews
{
	internal sealed class MasksWindowOptionsPanelView : FixedBox
	{
		private readonly MasksWindowOptionsPanelViewModel vm;
		private GarraRio.GTK.Controls.Themed.ThemedSlider _mainArea = null!;
		private Grid _mainListBox = null!;
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		private readonly CompositeDisposable disposable = new CompositeDisposable();

		public MasksWindowOptionsPanelView(MasksWindowOptionsPanelViewModel vm) : base(true, false)
		{
			this.vm = vm;

			this.InitView();
			this.Bind();

			vm.Invalidate();
		}

		private void InitView()
		{
			this.Hexpand = false;
			this.Halign = Align.Start;
			this.Vexpand = true;
			this.Valign = Align.Fill;
			this.WidthRequest = 210;
			this.NoShowAll = true;

			_mainArea = new GarraRio.GTK.Controls.Themed.ThemedSlider(true, false, false)
			{
				Hexpand = true,
				MarginBottom = 6
			};
			disposable.Add(_mainArea);

			_mainListBox = new Grid()
			{
				ColumnHomogeneous = true,
				RowHomogeneous = true,
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true,
				MarginLeft = 9,
				MarginRight = 1,
				MarginTop = 10,
				MarginBottom = 10
			};

			
			// The initial visibility is taken straight from ShowPanel; the binding in Bind keeps
			// it updated after that.
			Visible = vm.ShowPanel;
			_mainArea.AddWithViewport(_mainListBox);
			Add(_mainArea);

			_mainArea.ShowAll();
		}

		private void Bind()
		{
			disposable.Add(this.AttachPropertyUp(
					vm,
					() => Visible,
					() => vm.ShowPanel
				));

			// Calls Content each time vm.Content changes; a null value only empties the grid.
			disposable.Add(this.AttachMethodUp<ViewModelBase>(
				vm,
				() => vm.Content,
				Content
				));
		}

		/// <summary>
		/// Each child is both removed and disposed, so an old content view cannot be shown again
		/// after a change.
		/// </summary>
		private void ClearContent()
		{
			foreach (var child in _mainListBox.Children)
			{
				_mainListBox.Remove(child);
				child.Dispose();
			}
		}

		private void Content(ViewModelBase? viewModel)
		{
			ClearContent();
			if (viewModel is null)
			{
				return;
			}

			Widget? MasksWindowOptionsPanelContentView = viewLocator.CreateView(vm.Content) as Widget;
			if (MasksWindowOptionsPanelContentView != null)
			{
				_mainListBox.Attach(MasksWindowOptionsPanelContentView, 0, 0, 1, 1);
			}

			// New content keeps the visibility that ShowPanel asks for.
			Visible = vm.ShowPanel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Content views are not in the composite, so they are disposed here explicitly
				// before the composite is.
				ClearContent();
				disposable.Dispose();
			}
			base.Dispose(disposing);
		}


	}
}
