/*
 * Builds the toolbar from child views located for each of its sub view models. It collapses or
 * restores every themed image-label button inside it according to the width it is allocated.
 * Export, import and interaction-mode views are packed left to right inside a Layout that takes
 * the spare space. Apply, clear, zoom-overview, redo and undo are packed from the right end. A
 * child is added only when the locator returns a Widget, and each added child is also put in the
 * disposables released by Dispose. Invalidate runs after the widgets are built.
 */
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using CheckButton = Gtk.CheckButton;

namespace GarraRioViews
{
    internal sealed class AwgToolBarView : HBox
    {
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly AwgToolBarViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public AwgToolBarView(AwgToolBarViewModel viewModel)
        {
            this.viewModel = viewModel;
            BuildUi();
            this.viewModel.Invalidate();
        }

        private void BuildUi()
        {
            this.Hexpand = true;
            this.Halign = Align.Fill;
            this.Vexpand = false;
            this.Valign = Align.Start;
            this.MarginTop = 25;
            this.MarginBottom = 3;
            this.MarginLeft = 3;
            this.MarginRight = 3;

            // The left group sits in a Layout rather than being packed directly. A Layout does not
            // pass its child's size request upward, so the group can be clipped on a narrow
            // toolbar instead of forcing a wider minimum width.
            var leftHBox = new HBox();
            if (this.viewLocator.CreateView<AwgExportViewModel>(this.viewModel
                                                        .AwgExportViewModel)
               is Widget awgExportWidget)
            {
                disposables.Add(awgExportWidget);
                awgExportWidget.MarginLeft = 2;
                leftHBox.PackStart(awgExportWidget,
                                   false,
                                   false,
                                   0);
            }

            if (this.viewLocator.CreateView<AwgImportViewModel>(this.viewModel.AwgImportViewModel)
               is Widget awgImportWidget)
            {
                disposables.Add(awgImportWidget);
                awgImportWidget.MarginLeft = 5;
                leftHBox.PackStart(awgImportWidget,
                                   false,
                                   false,
                                   0);
            }

            if (this.viewLocator.CreateView<AwgInteractionModeViewModel>(this.viewModel
                                                                 .AwgInteractionModeViewModel)
               is Widget awgModeToggleWidget)
            {
                disposables.Add(awgModeToggleWidget);
                leftHBox.PackStart(awgModeToggleWidget,
                                   false,
                                   false,
                                   0);
            }

            var leftLayout = new Layout(null,
                                        null);
            leftLayout.Add(leftHBox);
            // The Layout expands and fills, taking all the width the right-hand buttons leave
            // over.
            PackStart(leftLayout,
                      true,
                      true,
                      0);

            // Each PackEnd places a widget to the left of the ones packed before it. The visible
            // right-hand order is therefore undo, redo, zoom overview, clear, apply, with apply at
            // the far edge.
            if (this.viewLocator.CreateView<AwgApplyViewModel>(this.viewModel.AwgApplyViewModel)
               is Widget awgApplyWidget)
            {
                disposables.Add(awgApplyWidget);
                awgApplyWidget.MarginRight = 2;
                awgApplyWidget.Halign = Align.End;
                awgApplyWidget.Hexpand = false;
                PackEnd(awgApplyWidget,
                        false,
                        false,
                        0);
            }

            if (this.viewLocator.CreateView<AwgClearViewModel>(this.viewModel.AwgClearViewModel)
               is Widget awgClearWidget)
            {
                awgClearWidget.MarginRight = 5;
                disposables.Add(awgClearWidget);

                PackEnd(awgClearWidget,
                        false,
                        false,
                        0);
            }

            if (this.viewLocator.CreateView<AwgZoomOverviewShowingViewModel>(this.viewModel
                                                                     .AwgZoomOverviewShowingViewModel)
               is Widget awgZoomOverviewShowingWidget)
            {
                disposables.Add(awgZoomOverviewShowingWidget);
                awgZoomOverviewShowingWidget.MarginRight = 5;
                awgZoomOverviewShowingWidget.Halign = Align.End;
                awgZoomOverviewShowingWidget.Hexpand = false;
                PackEnd(awgZoomOverviewShowingWidget,
                        false,
                        false,
                        0);
            }

            if (this.viewLocator.CreateView<AwgRedoViewModel>(this.viewModel.AwgRedoViewModel)
               is Widget redo)
            {
                disposables.Add(redo);
                redo.MarginRight = 5;
                redo.Halign = Align.End;
                redo.Hexpand = false;

                PackEnd(redo,
                        false,
                        false,
                        0);
            }

            if (this.viewLocator.CreateView<AwgUndoViewModel>(this.viewModel.AwgUndoViewModel)
               is Widget awgUndoWidget)
            {
                disposables.Add(awgUndoWidget);
                awgUndoWidget.MarginRight = 5;
                awgUndoWidget.Halign = Align.End;
                awgUndoWidget.Hexpand = false;
                PackEnd(awgUndoWidget,
                        false,
                        false,
                        0);
            }

            ShowAll();
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The threshold is compared against the width of each new allocation. For example,
            // 1000 collapses the labels of every ThemedImageLabelButton found anywhere under the
            // toolbar, while 1045 or more restores them. This happens before the base allocation
            // runs.
            const int maxWidthForNoCollapsing = 1045;
            var shrinkButtons = allocation.Width < maxWidthForNoCollapsing;

            // Shrink the toolbar buttons if necessary
            foreach (var ctrl in WidgetTreeCollector.GetDescendants<ThemedImageLabelButton>(this))
            {
                if (shrinkButtons)
                {
                    ctrl.CollapseLabel();
                }
                else
                {
                    ctrl.RestoreLabel();
                }
            }

            base.OnSizeAllocated(allocation);
        }

        protected override void Dispose(bool disposing)
        {
            // Every located child was added to disposables, so this releases all of them.
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
