/*
 * Shows GTK popups for the popup service base. ShowPopupWindow wraps a given widget in a
 * PopupWindow, sizes it, places it where the base class computes, and tracks it as open. ShowPopup
 * builds a view for a view model in the background, then opens it through a
 * ParentPopupWindowManager on the main thread. PopDown hides, detaches and disposes a popup. The
 * main window is looked up lazily from the view locator, but ShowPopupWindow replaces it with the
 * parent control's window whenever that parent is a widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using GarraRio.GTK.Helpers.Extensions;
using GarraRioViews;
using PopupPosition = Velbebex.Services.PopupService.PopupPosition;

namespace GarraRio.GTK.Helpers.PopupService;

public class PopupService : PopupServiceBase
{
    /// <summary>
    /// Both services are resolved once, from the default IoC container, when the class is first
    /// used.
    /// </summary>
    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
    private static readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private Window? _mainWindow;
    /// <summary>
    /// The value is cached on first read, and ShowPopupWindow may overwrite the cache.
    /// </summary>
    private Window? mainWindow => _mainWindow ??= viewLocator.MainView as Window;

    /// <summary>
    /// Holds the popups shown by ShowPopupWindow, and PopDown removes them again.
    /// </summary>
    private readonly IList<IPopupWindow> openWindows = new List<IPopupWindow>();

    public override IPopupWindow? ShowPopupWindow(object body, IPopupSettings settings)
    {
        // Only the first position's parent control is checked. If it is a widget, its top-level
        // window becomes the transient parent of the new popup.
        if (settings.Positions.FirstOrDefault()?.ParentControl is Widget { } widget)
        {
            _mainWindow = widget.GetGtkWindow();
        }

        if (body is not Widget gtkWidget)
        {
            throw new ArgumentNullException(nameof(body));
        }

        PopupWindow popup = new(settings);

        // The widget is detached from any earlier parent before it becomes the body, because a GTK
        // widget can have only one parent.
        gtkWidget.SafeRemove();

        popup.Body = gtkWidget;
        // The popup is shown before placement so that it has an allocation, which is what its
        // Width and Height report during positioning.
        popup.ShowAll();

        try
        {
            IPopupSize size = popup;

            // With UseParentWidth the width comes from the parent, while the height stays the
            // popup's current one.
            if (settings.UseParentWidth)
            {
                int widthRequest = GetParentWidth(settings);

                gtkWidget.WidthRequest = widthRequest;

                size = new PopupSizeRequest(widthRequest, popup.Height);
            }

            Point position = ComputeNewPopupPosition(settings, size);

            popup.MoveTo(position.X, position.Y);

            openWindows.Add(popup);

            popup.TransientFor = mainWindow as Window;
            return popup;
        }
        catch (PositionNotResolvable)
        {
            // When no position can be resolved, the popup is hidden and disposed, and the caller
            // gets null.
            PopDown(popup);
            return null;
        }
    }

    public override void ShowPopup(ViewModelBase? vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.Undefined)
    {
        // Only one popup per view-model type can be open, so a second request for the same type is
        // ignored.
        if (OpenPopups.Any(vmType => vmType.Key == vm!.GetType()))
        {
            return;
        }

        if (popupRelation == PopupRelation.Undefined)
        {
            popupRelation = PopupRelation.AlignAllSides;
        }

        BindablePopupSettings setings = new(settings);

        // The popup is anchored to the main window, with the same relation used on the parent side
        // and the child side.
        setings.Positions = new List<IPopupPosition> { new PopupPosition(new PopupParent(mainWindow as Window), 0)
                { ParentRelation = popupRelation, ChildRelation = popupRelation} };

        synchronizer!.InvokeInBackground(() =>
        {
            // The view is created off the main thread, and if none results, nothing is shown.
            if (viewLocator.CreateView(vm!.GetType(), new object[] { vm }) is not { } view)
            {
                return;
            }

            synchronizer.InvokeOnMainThread(() =>
            {
                ParentPopupWindowManager manager = new(setings, () => view);
                // This frees the type's slot when the popup closes or is dismissed, so the same
                // type can be shown again.
                manager.ClosedOrDismissed += delegate
                {
                    OpenPopups.TryRemove(vm.GetType(), out _);
                };

                // A simulated parent click is what opens the popup.
                manager.OnParentClick(null, null);
            });

            // The view is registered from the background thread, after the main-thread work has
            // been queued.
            OpenPopups.TryAdd(vm.GetType(), view);
        }, "PopupService.ShowPopup");
    }

    public override void PopDown(IPopupWindow popup)
    {
        // Popups not created as PopupWindow are ignored.
        if (popup is not PopupWindow gtkPopup)
        {
            return;
        }

        gtkPopup.Hide();

        // The body is detached only when it is an EventBox, and that box's child is hidden.
        EventBox? eventBox = gtkPopup.Body as EventBox;

        eventBox.SafeRemove();

        eventBox?.Child?.Hide();

        openWindows.Remove(gtkPopup);

        // Disposing the window also closes it if it is still open.
        gtkPopup.Dispose();
    }
}
