/*
 * Lays out the masks toolbar as a horizontal box. The export, import and interaction-mode views
 * are each resolved from their child view model through the view locator and sit in a left-hand
 * box inside a Layout that takes the spare width. The apply-and-close view is packed at the right
 * end. Any child whose located view is not a Widget is skipped. On every size allocation the
 * toolbar collapses or restores the labels of all themed image-label buttons beneath it.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Masks;
using Velbebex.MVVM.Resources;

namespace GarraRioViews
{
	internal sealed class MasksToolBarView : HBox
	{
		private readonly MasksToolBarViewModel vm;
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		private readonly CompositeDisposable disposable = new CompositeDisposable();

		public MasksToolBarView(MasksToolBarViewModel vm)
		{
			this.vm = vm;

			this.InitView();

			vm.Invalidate();
		}

		private void InitView()
		{
			this.Hexpand = true;
			this.Halign = Align.Fill;
			this.Vexpand = false;
			this.Valign = Align.Start;
			this.MarginTop = 25;
			this.MarginBottom = 3;
			this.MarginLeft = 3;
			this.MarginRight = 3;
			this.HeightRequest = 27;
			HBox leftActionsBox = new HBox();

			Widget? MasksExportView = viewLocator.CreateView(vm.MasksExportViewModel) as Widget;
			if (MasksExportView != null)
			{
				disposable.Add(MasksExportView);
				MasksExportView.MarginLeft = 5;
				leftActionsBox.PackStart(MasksExportView, false, false, 0);
			}

			Widget? MasksImportView = viewLocator.CreateView(vm.MasksImportViewModel) as Widget;
			if (MasksImportView != null)
			{
				disposable.Add(MasksImportView);
				MasksImportView.MarginLeft = 5;
				leftActionsBox.PackStart(MasksImportView, false, false, 0);
			}

			Widget? MasksInteractionModeView = viewLocator.CreateView(vm.MasksInteractionModeViewModel) as Widget;
			if (MasksInteractionModeView != null)
			{
				disposable.Add(MasksInteractionModeView);
				MasksInteractionModeView.MarginLeft = 5;
				leftActionsBox.PackStart(MasksInteractionModeView, false, false, 0);
			}

			// Packed with PackEnd so it stays at the right edge whatever width the left-hand box
			// uses.
			Widget? MasksApplyAndCloseView = viewLocator.CreateView(vm.MasksApplyAndCloseViewModel) as Widget;
			if (MasksApplyAndCloseView != null)
			{
				disposable.Add(MasksApplyAndCloseView);
				MasksApplyAndCloseView.MarginRight = 2;
				MasksApplyAndCloseView.Halign = Align.End;
				MasksApplyAndCloseView.Hexpand = false;
				PackEnd(MasksApplyAndCloseView, false, false, 0);
			}

			// The left-hand box sits inside a Layout, which is packed to expand and fill the
			// remaining space.
			Layout layout = new Layout(null, null);
			layout.Add(leftActionsBox);
			PackStart(layout, true, true, 0);

			ShowAll();
		}

		protected override void OnSizeAllocated(Gdk.Rectangle allocation)
		{
			// Labels collapse below 395 pixels of width: an allocation 394 wide collapses them,
			// and one 395 or wider restores them.
			const int BreakPoint = 395;
			bool isCollapsed = allocation.Width < BreakPoint;

			// Walks the whole widget tree under the toolbar, so buttons nested inside the child
			// views are included.
			foreach (ThemedImageLabelButton label in WidgetTreeCollector.GetDescendants<ThemedImageLabelButton>(this))
			{
				if (isCollapsed)
				{
					label.CollapseLabel();
				}
				else
				{
					label.RestoreLabel();
				}
			}

			base.OnSizeAllocated(allocation);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
