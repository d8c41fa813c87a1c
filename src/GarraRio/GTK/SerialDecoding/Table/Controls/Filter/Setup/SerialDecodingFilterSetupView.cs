/*
 * Builds the filter setup row as a three-column grid, with localized captions on row 0 and the
 * column, operator and query argument views below them on row 1. The three views are not
 * constructed here directly. They are obtained from the IoC view locator by the runtime type of
 * each child view model, then given a fixed width and left alignment. Construction order matters:
 * Initialise creates the labels that InitialiseColor themes and InitialiseView localizes, and the
 * view model's Invalidate runs last. Labels, child views, stylesheet and localization
 * subscriptions all go into one CompositeDisposable released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Pango;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Cl = Velbebex.Common.Localisation;
using Ct = Velbebex.Common.Types;

namespace GarraRio.GTK.SerialDecoding.Table.Controls.Filter.Setup;
/*==Class==*/

public class SerialDecodingFilterSetupView : Grid
{
    /// <summary>
    /// Built in InitialiseColor from StyleFile and kept for the view's lifetime; it is disposed
    /// through _disposable.
    /// </summary>
    private ThemeCssProvider _styleSheet;
    private Label _columnLabel;
    private Label _operatorLabel;
    private Label _queryLabel;
    /// <summary>
    /// Double-brace names are theme colour placeholders and $-prefixed names are engine variables,
    /// with $disabled defined in InitialiseColor; the CSS holds the placeholders unresolved until
    /// ThemeCssProvider receives it.
    /// </summary>
    private const string StyleFile= //language=css
         /*==StyleFile==*/ """
                           
                                 @define-color view_fg_normal {{ButtonNormalForegroundColor}};
                                 @define-color view_fg_pressed {{ButtonPressedForegroundColor}};
                                 @define-color view_fg_disabled {{ButtonDisabledForegroundColor}};
                                 @define-color view_fg_hover {{ButtonHoverForegroundColor}};
                           
                                 @define-color view_bg_normal {{ButtonNormalBackgroundColor}};
                                 @define-color view_bg_pressed {{ButtonPressedBackgroundColor}};
                                 @define-color view_bg_disabled {{ButtonDisabledBackgroundColor}};
                                 @define-color view_bg_hover {{ButtonHoverBackgroundColor}};
                           
                                 @define-color view_border_normal {{ButtonNormalBorderColor}};
                                 @define-color view_border_disabled {{ButtonDisabledBorderColor}};
                           
                                 .view {
                                   color: @view_fg_normal;
                                   background: @view_bg_normal;
                                   border-radius: {{$normalCornerRadius}};
                                   border: 1px solid @view_border_normal;
                                 }
                           
                                 .view:hover {
                                   color: @view_fg_hover;
                                   background: @view_bg_hover;
                                 }
                           
                                 .view:active {
                                   color: @view_fg_pressed;
                                   background: @view_bg_pressed;
                                 }
                           
                                 .view:{{$disabled}} {
                                   color: @view_fg_disabled;
                                   background: @view_bg_disabled;
                                 }
                           
                                 .placeholder_entry {
                                   border-color: {{ButtonNormalBorderColor}};
                                   border-style: solid;
                                   border-width: 1px;
                                   font-size: {{$mediumFont}};
                                   padding: 2px;
                                 }
                           
                                 .popup
                                 {
                                   -Gtkwindow-child-displacement-x: 5px;
                                   -GtkWindow-child-displacement-y: 5px;
                                   border: 1px solid {{DialogBorderColor}};
                                   background-color: {{DialogBackgroundColor}}
                                 }
                           """;
    private readonly CompositeDisposable _disposable = new ();
    private readonly IViewLocator _viewLocator;
    private readonly SerialDecodingFilterSetupViewModel _vm;
/*==Constructors==*/
    public SerialDecodingFilterSetupView(SerialDecodingFilterSetupViewModel vm)
    {
        _vm = vm;
        // Resolved once per view; CreateItemView depends on it, so it must be set before
        // Initialise runs.
        _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        Initialise();
        InitialiseColor();
        InitialiseView();
        vm.Invalidate();
    }
    /*==Methods - Initialise==*/
    private void Initialise()
    {
        // Homogeneous rows give the 15-pixel caption row the same height as the widget row beneath
        // it.
        RowHomogeneous = true;
        RowSpacing     = 5;
        ColumnSpacing  = 8;
        _columnLabel   = CreateLabel();
        _disposable.Add(_columnLabel);
        _operatorLabel = CreateLabel();
        _disposable.Add(_operatorLabel);
        _queryLabel = CreateLabel();
        _disposable.Add(_queryLabel);
        // Widths are 125, 120 and 125 pixels for the column, operator and query views, so the
        // three columns line up with their captions.
        Widget filterColumnView = CreateItemView(_vm.ColumnViewModel,   125) as AutoCompleteListBox;
        Widget filterValueView  = CreateItemView(_vm.OperatorViewModel, 120) as AutoCompleteListBox;
        var filterQueryView  = CreateItemView(_vm.QueryViewModel, 125);
        _disposable.Add(filterColumnView);
        _disposable.Add(filterValueView);
        _disposable.Add(filterQueryView);
        // Each caption sits at row 0 and its view at row 1 of the same column, with every cell
        // spanning one column and one row.
        Attach(_columnLabel, 0, 0, 1, 1);
        Attach(filterColumnView, 0, 1, 1, 1);
        Attach(_operatorLabel, 1, 0, 1, 1);
        Attach(filterValueView, 1, 1, 1, 1);
        Attach(_queryLabel, 2, 0, 1, 1);
        Attach(filterQueryView, 2, 1, 1, 1);
    }
    /*==Methods - InitialiseColor==*/
    private void InitialiseColor()
    {
        /* Variable.Substitution.Engine */
        var engine = new VariableSubstitutionEngine();
        // $disabled resolves to one of two pseudo-class names: the entry keyed on GTK 3.18 gives
        // insensitive and the entry with no version gives disabled.
        engine.Define("disabled", new List<VariableMapping>
                                  { new (new GtkVersion(3, 18), "insensitive"),
                                    new (null,                  "disabled") });
        /* Themed.Css.Provider */
        _styleSheet = new ThemeCssProvider(StyleFile, engine);
        _disposable.Add(_styleSheet);
        // The using declaration disposes this provider when the method returns, after it has
        // themed the three captions; the longer-lived _styleSheet is a separate object.
        using var cssProvider = new ThemedCssProvider();
        cssProvider.ThemeWidget(_columnLabel);
        cssProvider.ThemeWidget(_operatorLabel);
        cssProvider.ThemeWidget(_queryLabel);
    }
    /*==Methods - InitialiseView==*/
    private void InitialiseView()
    {
        // Each Localize call returns a subscription; it is kept in _disposable so the caption
        // stops following language changes once the view is disposed.
        _disposable.Add(_columnLabel.Localize("SerialDecoding.FilterField"));
        _disposable.Add(_operatorLabel.Localize("SerialDecoding.FilterOperator"));
        _disposable.Add(_queryLabel.Localize("SerialDecoding.FilterArgument"));
    }
    private Widget CreateItemView(ViewModelBase viewModel, int width)
    {
        // The view type is chosen by the view model's runtime type, so any ViewModelBase with a
        // registered view can fill a cell; the view model is passed as the single constructor
        // argument.
        var filterView = _viewLocator.CreateView(viewModel.GetType(),
                                                 [viewModel]) as Widget;
        // If the locator returns null or something that is not a Widget, this throws rather than
        // attaching nothing to the grid.
        if (filterView is null)
        {
            throw new NullReferenceException("[Serial Decoding Filters] Failed to create view from view model");
        }
        // The fixed width, start alignment and no expansion keep every child at its requested size
        // regardless of how wide the grid grows.
        filterView.WidthRequest   = width;
        filterView.Halign         = Align.Start;
        filterView.Valign         = Align.Center;
        filterView.Hexpand        = false;
        filterView.Vexpand        = false;
        return filterView;
    }
    /*==Methods - Dispose==*/
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes labels, child views, stylesheet and localization subscriptions together; a
            // finalizer-driven call with disposing false skips them.
            _disposable?.Dispose();
        }
        base.Dispose(disposing);
    }
    /*==Methods - CreateLabel==*/
    internal static Label CreateLabel() => new ()
    {
        HeightRequest = 15,
        Halign = Align.Start
    };
}
