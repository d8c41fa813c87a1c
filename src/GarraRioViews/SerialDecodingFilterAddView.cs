/*
 * A toolbar button that opens a popover for defining a new serial-decoding filter. The popover
 * holds the setup view made from the view model's SetupViewModel and a localized Add button bound
 * to the Add command. A button release on this control opens the popover. Clicking Add, or
 * pressing Return while the Add command can run, executes the command and closes the popover. The
 * CSS theme, the popover, the child widgets and all handler subscriptions are kept in one
 * CompositeDisposable, and the popover is hidden before they are disposed.
 */
using System;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRioViews;

internal sealed class SerialDecodingFilterAddView : ThemedImageLabelButton
{
    private readonly SerialDecodingFilterAddViewModel viewModel;
    private readonly CompositeDisposable disposables = [];
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private ThemedPopover popover;

    private const string IconName = "IconsImages.SerialDecoding_Filter_104x64";

    private const string ViewCss = "\r\n      @define-color view_fg_normal {{ButtonNormalForegroundColor}};\r\n      @define-color view_fg_pressed {{ButtonPressedForegroundColor}};\r\n      @define-color view_fg_disabled {{ButtonDisabledForegroundColor}};\r\n      @define-color view_fg_hover {{ButtonHoverForegroundColor}};\r\n\r\n      @define-color view_bg_normal {{ButtonNormalBackgroundColor}};\r\n      @define-color view_bg_pressed {{ButtonPressedBackgroundColor}};\r\n      @define-color view_bg_disabled {{ButtonDisabledBackgroundColor}};\r\n      @define-color view_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n      @define-color view_border_normal {{ButtonNormalBorderColor}};\r\n      @define-color view_border_disabled {{ButtonDisabledBorderColor}};\r\n\r\n      .view {\r\n        color: @view_fg_normal;\r\n        background: @view_bg_normal;\r\n        border-radius: {{$normalCornerRadius}};\r\n        border: 1px solid @view_border_normal;\r\n      }\r\n\r\n      .view:hover {\r\n        color: @view_fg_hover;\r\n        background: @view_bg_hover;\r\n      }\r\n\r\n      .view:active {\r\n        color: @view_fg_pressed;\r\n        background: @view_bg_pressed;\r\n      }\r\n\r\n      .view:{{$disabled}} {\r\n        color: @view_fg_disabled;\r\n        background: @view_bg_disabled;\r\n      }\r\n\r\n      .placeholder_entry {\r\n        border-color: {{ButtonNormalBorderColor}};\r\n        border-style: solid;\r\n        border-width: 1px;\r\n        font-size: {{$mediumFont}};\r\n        padding: 2px;\r\n      }\r\n     ";

    private Box contentBox;

    private FixedButton addButton;

    private ThemeCssProvider themeProvider;

    private Grid setupView;

    public SerialDecodingFilterAddView(SerialDecodingFilterAddViewModel addViewModel) : base("SerialDecoding.Filter", IconName, PositionType.Right, false, 24, 16, Align.Center, Align.Center, 5, 5, "mediumFont")
    {
        viewModel = addViewModel;
        // The order matters: BindViewModel uses addButton and contentBox, which BuildLayout
        // creates. Invalidate is called only after the command bindings are in place.
        this.BuildLayout();
        this.ApplyTheme();
        this.BindViewModel();
        ((Velbebex.MVVM.Base.ViewModelBase)viewModel).Invalidate();
    }

    private void BuildLayout()
    {
        Rounded = true;
        HeightRequest = 22;
        WidthRequest = 40;
        Hexpand = false;
        contentBox = new Box(Orientation.Horizontal, 0)
        {
            Margin = 10
        };
        // Same placement rules as the setup grid in the filter item popover: a fixed 375-pixel
        // width, anchored to the bottom-left.
        setupView = this.CreateSetupView(viewModel.SetupViewModel, 375);
        ((Container)contentBox).Add((Widget)setupView);
        addButton = this.CreateAddButton();
        ((Container)contentBox).Add((Widget)addButton);
        // Closes the popover on each Add click. Disposing the subscription detaches the Clicked
        // handler.
        disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(
                handler => addButton.Clicked += handler,
                handler => addButton.Clicked -= handler)
            .Subscribe(_ => this.HidePopover()));
        popover = new ThemedPopover(this)
        {
            Position = PositionType.Top,
            Child = contentBox
        };
        disposables.Add(popover);
    }

    private void OnContentKeyReleased(object sender, KeyReleaseEventArgs args)
    {
        // Return does nothing while the Add command cannot run, so the popover stays open. When
        // the command can run, it is executed first and then the popover closes.
        if (args.Event.Key != Gdk.Key.Return || !viewModel.Add.CanExecute(null))
        {
            return;
        }
        viewModel.Add.Execute(null);
        this.HidePopover();
    }

    private Grid CreateSetupView(ViewModelBase setupViewModel, int width)
    {
        Grid grid = viewLocator.CreateView(setupViewModel.GetType(), new object[1]
        {
            setupViewModel
        }) as Grid;
        if (grid == null)
        {
            return null;
        }
        disposables.Add(grid);
        ((Widget)grid).WidthRequest = width;
        ((Widget)grid).Halign = Align.Start;
        ((Widget)grid).Valign = Align.End;
        ((Widget)grid).Hexpand = false;
        ((Widget)grid).Vexpand = false;
        return grid;
    }

    private FixedButton CreateAddButton()
    {
        FixedButton fixedButton = new FixedButton(keepWidth: true, keepHeight: true)
        {
            Valign = Align.End,
            Vexpand = false,
            HeightRequest = 22,
            WidthRequest = 50,
            MarginLeft = 8
        };
        disposables.Add(fixedButton);
        return fixedButton;
    }

    private void ApplyTheme()
    {
        VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
        variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3u, 18u), "insensitive"),
            new VariableMapping(null, "disabled")
        });
        // Unlike the filter item view, this provider is itself tracked for disposal. It styles the
        // whole button with the "view" class.
        themeProvider = new ThemeCssProvider(ViewCss, variableSubstitutionEngine);
        disposables.Add(themeProvider);
        themeProvider.ThemeWidget(this, "view", suppressDefaultClasses: false);
    }

    private void BindViewModel()
    {
        // The Add button's text comes from the CommonTerms.Add resource.
        disposables.Add(addButton.Localize("CommonTerms.Add"));
        ((Widget)contentBox).KeyReleaseEvent += new KeyReleaseEventHandler(this.OnContentKeyReleased);
        disposables.Add(Disposable.Create(() => ((Widget)contentBox).KeyReleaseEvent -= new KeyReleaseEventHandler(this.OnContentKeyReleased)));
        disposables.Add(Velbebex.MVVM.GTK.ButtonExtensions.AttachObserver(addButton, viewModel.Add));
    }

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
        ((Widget)popover).ShowAll();
        return base.OnButtonReleaseEvent(evnt);
    }

    private void HidePopover()
    {
        ((Widget)popover).Hide();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Hides the popover before its widgets and handlers are disposed.
            this.HidePopover();
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
