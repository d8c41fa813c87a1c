/*
 * Dims the parent window and centres one view-model-driven view on top of it, or hands print view
 * models to a separate dialog route. The owner feeds a view model to LightboxViewModelChanging,
 * which builds its view through the view locator, sizes it to the window and adds it to
 * lightBoxContainer. ShowLightBox then reveals the overlay, ResizeLightBox re-fits the first child
 * while it is open, and HideLightBox removes and disposes every child. The constructor builds the
 * widget tree and then hides it, so the overlay starts closed with an empty container.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Timers;
using GLib;
using Gtk;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Platform;
using Velbebex.Helpers.Extensions;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Dialogs;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Printing;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.MainWindow
{
    public class LightBoxOverlayView : EventBox
    {
        private readonly IViewLocator viewLocator =
            VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly IEventPublisher eventPublisher =
            VelbebexIoC.Default.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName);
        private readonly Window parentWindow;
        private HBox scaffold;
        private HBox lightBoxContainer;
        private bool isLightBoxOpen;
        private readonly CompositeDisposable
            disposables = new CompositeDisposable();

        public LightBoxOverlayView(Window parentWindow)
        {
            this.parentWindow = parentWindow;
            BuildLayout();
            HideLightBox();
        }

        public bool IsLightBoxOpen
        {
            get => isLightBoxOpen;
            private set => isLightBoxOpen = value;
        }

        public void ResizeLightBox(int parentWidth, int parentHeight)
        {
            // Nothing is sized while the overlay is closed or empty, and only the first child is
            // adjusted.
            if (!IsLightBoxOpen || lightBoxContainer.Children.Length < 1)
            {
                return;
            }
            AdjustViewSize(lightBoxContainer.Children[0], parentWidth, parentHeight);
        }

        public void LightboxViewModelChanging(ILightboxViewModel lightboxViewModel)
        {
            // View models that are not ViewModelBase, or are already disposed, are ignored and
            // nothing is added.
            if (lightboxViewModel is not ViewModelBase viewModel || viewModel.IsDisposed)
            {
                return;
            }

            if (lightboxViewModel is PrintCallerViewModel)
            {
                ShowPrintDialog(viewModel);
                return;
            }

            // The view locator picks the view from the view model's runtime type, so the interface
            // type passed in plays no part in the choice.
            Type viewModelType = viewModel.GetType();
            Widget view = (Widget)viewLocator.CreateView(viewModelType, viewModel);
            AdjustViewSize(view, parentWindow.AllocatedWidth, parentWindow.AllocatedHeight);

            // A view that showed itself keeps the rows it hid: ShowLightBox's ShowAll skips it.
            view.NoShowAll = view.Visible;
            lightBoxContainer.Add(view);
        }
        private void AdjustViewSize(Widget view, int parentWidth, int parentHeight)
        {
            // Both kinds get a 60-pixel margin over the parent size. For example, a 1280×800
            // window gives a 1220×740 view. Any other view keeps its own size.
            if (view is ResizableLightBoxView resizableLightBoxView)
            {
                resizableLightBoxView.AdjustSize(parentWidth - 60, parentHeight - 60);
            }
            else if (view is MasksView)
            {
                // The mask editor has no natural size (its graph sits in a Layout), so it takes the window.
                view.SetSizeRequest(parentWidth - 60, parentHeight - 60);
            }
        }

        public void ShowLightBox()
        {
            // The flag is set before anything is shown, so ResizeLightBox already acts during the
            // reveal.
            IsLightBoxOpen = true;
            ShowAll();
            scaffold.ShowAll();
            // The NoShowAll guard only had to last through the reveal above, so it is cleared so
            // that later ShowAll calls reach these views again.
            foreach (Widget child in lightBoxContainer.Children) child.NoShowAll = false;
            scaffold.QueueDraw();
        }

        public void HideLightBox()
        {
            // Children are removed and disposed on each hide, so the next view model starts from
            // an empty container and the first child seen by ResizeLightBox is always the current
            // view.
            IsLightBoxOpen = false;
            scaffold.Hide();

            foreach (Widget child in lightBoxContainer.AllChildren)
            {
                lightBoxContainer.Remove(child);
                child.Dispose();
            }

            Hide();
        }
        private void ShowPrintDialog(ViewModelBase viewModel)
        {
            // Outside Linux, a placeholder view goes into the lightbox instead, and no closing
            // event is published from here.
            if (HostOS.HostOperatingSystem != HostOS.HostEnvironment.Linux)
            {
                UnsupportedDialogView view = new UnsupportedDialogView(new UnsupportedViewModel());
                lightBoxContainer.Add(view);
                return;
            }
            Type type = viewModel.GetType();
            // The parent window is passed as an extra argument when creating the print view. If
            // the result is not an IDialogRunner, Run and Dispose are skipped, but the closing
            // event is still published.
            IDialogRunner dialogRunner = viewLocator.CreateView(type, viewModel, parentWindow) as IDialogRunner;
            dialogRunner?.Run();
            dialogRunner?.Dispose();
            eventPublisher.Publish(LightboxClosingEvent.CreateClosingEvent(Result.None));
        }

        private void BuildLayout()
        {
            // The overlay's own background becomes a flat colour filled from the theme value named
            // in braces, and any background image is cleared.
            ThemeCssProvider themeCssProvider = new ThemeCssProvider(
                "\r\n.lightbox_filter {\r\n" +
                "  background-image: none;\r\n" +
                "  background-color: {{LightBoxFilterColor}};\r\n}\r\n", null);
            disposables.Add(themeCssProvider);
            themeCssProvider.ThemeWidget(this, "lightbox_filter", false);

            // The pads around centerBox expand, left and right pads across and top and bottom pads
            // down, so the content stays centred in both directions at its own size.
            scaffold = new HBox
            {
                Name = "HorizontalScaffold",
                Vexpand = false,
                Valign = Align.Fill,
                Hexpand = false,
                Halign = Align.Fill
            };
            VBox leftPad = new VBox
            {
                Name = "LeftPad",
                Hexpand = true,
                Halign = Align.Fill
            };
            VBox centerBox = new VBox
            {
                Name = "CenterBox",
                Hexpand = false,
                Halign = Align.Center
            };
            VBox topPad = new VBox
            {
                Name = "TopPad",
                Vexpand = true,
                Valign = Align.Fill
            };
            lightBoxContainer = new HBox
            {
                Name = "LightBoxContainer",
                Vexpand = true,
                Valign = Align.Center,
                Hexpand = true,
                Halign = Align.Fill
            };
            VBox bottomPad = new VBox
            {
                Name = "BottomPad",
                Vexpand = true,
                Valign = Align.Fill
            };

            centerBox.PackStart(topPad, expand: true, fill: true, 0u);
            centerBox.PackStart(lightBoxContainer, expand: false, fill: false, 0u);
            centerBox.PackStart(bottomPad, expand: true, fill: true, 0u);

            VBox rightPad = new VBox
            {
                Name = "RightPad",
                Hexpand = true,
                Halign = Align.Fill
            };

            scaffold.PackStart(leftPad, expand: true, fill: true, 0u);
            scaffold.PackStart(centerBox, expand: false, fill: true, 0u);
            scaffold.PackStart(rightPad, expand: true, fill: true, 0u);

            Add(scaffold);
            // The tree is marked visible here, but the constructor's HideLightBox call then hides
            // both the scaffold and the overlay.
            ShowAll();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
