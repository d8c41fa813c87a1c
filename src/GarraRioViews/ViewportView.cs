/*
 * A grid that shows one viewport: a row of member headers laid over a body grid, with both placed
 * inside a glyph overlay that handles drag-and-drop docking. The headers follow the view model's
 * MemberHeaders collection, and each header's body view goes into the same cell of the body grid.
 * Global grab, move and drop events drive the overlay, and the overlay's dock and hover requests
 * are passed on to view model commands. When a header moves between viewports, the widget held in
 * the shared dock or view request register is reused instead of a new one being created. The
 * constructor builds the widgets before subscribing and loading headers, and calls Invalidate
 * last.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.Helpers.Reactive;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Viewports;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Windows;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews;

internal sealed class ViewportView : Grid
{
    #region Private Resources
    /// <summary>
    /// These static fields are resolved once and shared by every ViewportView, so a header that
    /// leaves one viewport can be picked up by another.
    /// </summary>
    private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
    private static readonly DockRequestRegister DockRequestRegister = VelbebexIoC.Default.Resolve<DockRequestRegister>(VelbebexIoC.DefaultInstanceName);
    private static readonly ViewRequestRegister ViewRequestRegister = VelbebexIoC.Default.Resolve<ViewRequestRegister>(VelbebexIoC.DefaultInstanceName);
    private readonly IEventPublisher _eventAggregator = VelbebexIoC.Default.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName);
    private readonly ViewportViewModel _vm;
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable _toDispose = [];

    /// <summary>
    /// These fields are assigned in SetupView during construction; later methods dereference them
    /// with ! on that basis.
    /// </summary>
    private Grid? _bodyGrid;
    private HBox? _headersGrid;
    private GlyphOverlay? _glyphOverlay;

    /// <summary>
    /// These fields are filled from the view model's Location and Span bindings; nothing in this
    /// class reads them back.
    /// </summary>
    private Size _viewportSize;
    private Point _viewportLocation;
    #endregion

    #region Construction & destruction
    public ViewportView(ViewportViewModel vm)
    {
        _vm = vm;

        SetupView();
        SetupSubscriptions();
        Setup();
        _vm.Invalidate();
    }

    private void SetupView()
    {
        _bodyGrid = new Grid
        {
            Halign = Align.Fill,
            Hexpand = true,
            Vexpand = true,
            Valign = Align.Fill
        };
        _toDispose.Add(_bodyGrid);

        // The header strip sits at the top with a fixed requested height of 21.
        _headersGrid = new HBox
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            Vexpand = true,
            HeightRequest = 21
        };
        _toDispose.Add(_headersGrid);

        _glyphOverlay = new GlyphOverlay();
        _toDispose.Add(_glyphOverlay);

        // The headers take row 0 and the body spans rows 0 to 1, so the header strip shares the
        // body's top row.
        var overlayGrid = new Grid();
        overlayGrid.Attach(_headersGrid, 0, 0, 1, 1);
        overlayGrid.Attach(_bodyGrid, 0, 0, 1, 2);
        _glyphOverlay.Attach(overlayGrid, 0, 0, 1, 1);

        Attach(_glyphOverlay, 0, 0, 1, 1);

        // Both handlers are detached again in Dispose.
        _glyphOverlay.DockRequested += OverlayOnDockRequest;
        _glyphOverlay.GlyphActivated += GlyphOverlayOnHoverRequest;
    }
    #endregion

    public Size ViewportSize
    {
        get => _viewportSize;
        set => _viewportSize = value;
    }

    public Point ViewportLocation
    {
        get => _viewportLocation;
        set => _viewportLocation = value;
    }

    /// <summary>
    /// Builds a docking request for the target header, after calling RegisterDock on it, and passes
    /// the request to DockCommand. If the args or their target are null, nothing happens.
    /// </summary>
    private void OverlayOnDockRequest(Widget widget, DockRequestArgs args)
    {
        var to = args?.To;
        if (to is null) return;

        to.RegisterDock();
        var dockingRequest = new DockingRequest(to.MemberId, args!.DockPosition);

        //Request a dock
        _vm.DockCommand.Execute(dockingRequest);
    }

    /// <summary>
    /// Passes the hovered glyph position to HoverCommand without any checks.
    /// </summary>
    private void GlyphOverlayOnHoverRequest(Widget widget, HoverRequestEventArgs args)
    {
        _vm.HoverCommand.Execute(args.Position);
    }

    /// <summary>
    /// These subscriptions are held in _toDispose so that they end when the view is disposed.
    /// </summary>
    private void SetupSubscriptions()
    {
        _toDispose.Add(_eventAggregator.GetEvent<ViewsGrabEvent>().Subscribe(OnViewsGrabEvent));
        _toDispose.Add(_eventAggregator.GetEvent<ViewsMoveEvent>().Subscribe(OnViewsMoveEvent));
        _toDispose.Add(_eventAggregator.GetEvent<ViewsDropEvent>().Subscribe(OnViewsDropEvent));
    }

    /// <summary>
    /// A grabbed object that is not an IDockableItem is passed to the overlay as null.
    /// </summary>
    private void OnViewsGrabEvent(ViewsGrabEvent args)
    {
        _glyphOverlay!.ShowOverlay(args.Location, args.GrabbedObject as IDockableItem);
    }

    /// <summary>
    /// No overlay is shown while the moved header already belongs to this viewport. For example,
    /// dragging header X inside its own strip matches X here and returns early. A null member id
    /// makes Any false, so the overlay is still shown.
    /// </summary>
    private void OnViewsMoveEvent(ViewsMoveEvent args)
    {
        var memberId = (args.MovedObject as IDockableItem)?.MemberId;
        if (_headersGrid!.Children.OfType<IDockableItem>()
                .Any(header => memberId is not null && header.MemberId == (Guid)memberId))
            return;

        _glyphOverlay!.ShowOverlay(args.Location, args.MovedObject as IDockableItem);
    }

    private void OnViewsDropEvent(ViewsDropEvent args)
    {
        _glyphOverlay!.ReleaseOverlay(args.ToBeDocked as IDockableItem);
    }

    /// <summary>
    /// The collection handler is attached before the existing headers are added, and the glyph
    /// shape is copied at once as well as bound for later changes.
    /// </summary>
    private void Setup()
    {
        _vm.MemberHeaders.CollectionChanged += MemberViewModelsOnCollectionChanged;

        //Set glyph overlay
        _glyphOverlay!.GlyphShape = _vm.GlyphShape;
        foreach (var memberHeaderVm in _vm.MemberHeaders)
        {
            AddMemberHeaderView(memberHeaderVm);
        }

        //Attach up
        _toDispose.Add(ViewModelBaseExtensions.AttachMethodUp(_vm, () => _vm.GlyphShape,
            SetGlyphShape));
        _toDispose.Add(ViewModelBaseExtensions.AttachMethodUp(_vm, () => _vm.Location,
            SetViewportLocation));
        _toDispose.Add(ViewModelBaseExtensions.AttachMethodUp(_vm, () => _vm.Span,
            SetViewportSize));
        _toDispose.Add(ViewModelBaseExtensions.AttachMethodUp(_vm, () => _vm.IsDockingEnabled,
            SetIsDockingEnabled));
    }

    private void SetGlyphShape(GlyphShape args)
    {
        _glyphOverlay!.GlyphShape = args;
    }

    private void SetIsDockingEnabled(bool args)
    {
        _glyphOverlay!.IsOverlayActive = args;
    }

    /// <summary>
    /// The widget work runs inside Synchronizer.InvokeOnMainThread because it adds and removes GTK
    /// children. Replace and Move actions are ignored.
    /// </summary>
    private void MemberViewModelsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        Synchronizer.InvokeOnMainThread(() =>
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    foreach (var memberHeaderVm in e.NewItems!.OfType<MemberHeaderViewModel>())
                    {
                        AddMemberHeaderView(memberHeaderVm);
                    }

                    break;
                }
                // Remove and Reset both walk e.OldItems through the same removal path.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                {
                    foreach (var memberHeaderVm in e.OldItems!.OfType<MemberHeaderViewModel>())
                    {
                        RemoveMemberHeaderView(memberHeaderVm);
                    }
                    break;
                }
            }
        });
    }

    /// <summary>
    /// Chooses the header widget in this order: a pending dock request with the same MemberId is
    /// reused and left pending; a matching view request is reused and completed; otherwise the
    /// locator creates a new view. If the created view is not an IDockableItem, no header is added.
    /// </summary>
    private void AddMemberHeaderView(MemberHeaderViewModel vm)
    {
        IDockableItem? memberHeader;
        if (DockRequestRegister.Request is not null)
        {
            var memberId = DockRequestRegister.Request.MemberId;
            // For example, dropping dragged header X here raises an Add for X, and the dragged
            // widget is reused instead of a new one being built.
            if (memberId.Equals(vm.MemberId))
            {
                memberHeader = DockRequestRegister.Request;
                AddMemberHeader(memberHeader);
                return;
            }
        }

        if (ViewRequestRegister.Request is not null)
        {
            var memberId = ViewRequestRegister.Request.MemberId;

            if (memberId.Equals(vm.MemberId))
            {
                memberHeader = ViewRequestRegister.Request;
                ViewRequestRegister.Complete();
                AddMemberHeader(memberHeader);
                return;
            }
        }
        
        if (_viewLocator.CreateView(vm.GetType(), vm) is not IDockableItem view)
            return;
        
        AddMemberHeader(view);
    }

    /// <summary>
    /// Subscribes to the body's BodyShown event and packs the header at the start of the strip,
    /// without expand or fill. The body then goes into cell 0,0 of the body grid, which all bodies
    /// share; MemberBodyWidget visibility decides which body shows.
    /// </summary>
    private void AddMemberHeader(IDockableItem view)
    {
        view.BodyView.BodyShown += BodyViewOnBodyShown;
        _headersGrid!.PackStart(view as Widget, false, false, 0);

        if (view.BodyView is not Widget bodyGtkView)
            return;

        // The body is detached from any earlier parent before Attach, because a GTK widget can
        // have only one parent.
        bodyGtkView.SafeRemove();
        _bodyGrid!.Attach(bodyGtkView, 0, 0, 1, 1);
    }

    private void SetViewportSize(Size viewportSize)
    {
        ViewportSize = viewportSize;
    }

    private void SetViewportLocation(Point viewportLocation)
    {
        ViewportLocation = viewportLocation;
    }
    
    /// <summary>
    /// Hiding the header strip and then calling ShowNow shows it again immediately whenever any
    /// body's visibility changes.
    /// </summary>
    private void BodyViewOnBodyShown()
    {
        _headersGrid!.Hide();
        _headersGrid!.ShowNow();
    }

    /// <summary>
    /// While a dock or view request is pending, the dragged header is removed instead of a lookup
    /// by vm, and it is only detached, not disposed, so the destination viewport can reuse it.
    /// Otherwise every header with a matching MemberId is unsubscribed, removed along with its
    /// body, and disposed.
    /// </summary>
    private void RemoveMemberHeaderView(MemberHeaderViewModel vm)
    {
        //Determine if dragging
        if (DockRequestRegister.Request is not null ||
            ViewRequestRegister.Request is not null)
        {
            // If both registers hold a request, the dock request is used.
            var request = DockRequestRegister.Request ?? ViewRequestRegister.Request;
            var header = request as Widget;
            // The header moves on: this viewport stops redrawing on its body's visibility changes.
            request!.BodyView.BodyShown -= BodyViewOnBodyShown;
            _headersGrid!.Remove(header);
            _bodyGrid!.Remove(request!.BodyView as Widget);
            header!.SafeRemove();
            return;
        }

        //find the member
        foreach (var header in _headersGrid!.Children.OfType<IDockableItem>())
        {
            if (!header.MemberId.Equals(vm.MemberId)) continue;

            var widget = header as Widget;
            header.BodyView.BodyShown -= BodyViewOnBodyShown;
            _bodyGrid!.Remove(header.BodyView as Widget);
            _headersGrid.Remove(widget);
            widget?.Dispose();
        }
    }
    
    /// <summary>
    /// Detaches the overlay and collection handlers, then detaches each header. Only
    /// GraphMemberHeaderView headers are also unsubscribed and disposed here. _toDispose then
    /// releases the grids, the overlay and the event subscriptions.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _glyphOverlay!.DockRequested -= OverlayOnDockRequest;
            _glyphOverlay.GlyphActivated -= GlyphOverlayOnHoverRequest;

            _vm.MemberHeaders.CollectionChanged -= MemberViewModelsOnCollectionChanged;

            foreach (var child in _headersGrid!.Children)
            {
                child.SafeRemove();

                if (child is not GraphMemberHeaderView memberHeader) continue;
                memberHeader.BodyView.BodyShown -= BodyViewOnBodyShown;
                memberHeader.Dispose();
            }
            
            _toDispose.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
