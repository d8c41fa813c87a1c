using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using GarraRio.GTK.Controls;

namespace GarraRioViews;

/// <summary>
/// Provides a view with which to be displayed when editing probe units 
/// </summary>
internal sealed class ProbeUnitsView
    : VBox
{
    /// <summary>
    /// The view model used within this view
    /// </summary>
    private readonly ProbeDetailsUnitsViewModel _viewModel;
    //The UI components
    private Label presetUnitsLabel;
    private Label customUnitsLabel;
    private NoClickThroughEntry unitsEntry;
    private Grid unitTypesGrid;

    //The view locator for the unit types
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Is used to keep track of the position within the grid for the next unit type button
    /// </summary>
    private int _column;
    private int _row;

    private readonly IDictionary<UnitSourceItemViewModel, Widget> viewLookup =
        new Dictionary<UnitSourceItemViewModel, Widget>();

    #region Number of Columns in Grid
    private const int NumberOfUnitTypesPerRow = 4;
    #endregion
    #region Css classes
    private const string CssUnitsViewStyles = @"
        @define-color entry_border_error {{TextBoxErrorBorderColor}};
        @define-color entry_border_valid {{TextBoxEnabledBorderColor}};

        .invalid {
          border: 1px solid @entry_border_error;
          font-size: {{$mediumFont}};
        }

        .valid {
          border: 1px solid @entry_border_valid;
          font-size: {{$mediumFont}};
          padding: 1
        }

        .units_entry {
          color: {{TextBoxFontColor}};
        }";
    #endregion
    /// <summary>
    /// The collection of disposables
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Instantiates a new labels and creates the corresponding buttons for each unit type, grouping them in a grid
    /// </summary>
    /// <param name="viewModel">The viewmodel to use in this view</param>
    public ProbeUnitsView(ProbeDetailsUnitsViewModel viewModel)
    {
        // The order matters: widgets must exist before CSS and bindings touch them, and Invalidate
        // comes last so the first values pushed from the view model reach widgets that are already
        // bound.
        _viewModel = viewModel;
        CreateUi();
        SetupCss();
        SetupBindings();
        _viewModel.Invalidate();
    } //ProbeUnitsView

    /// <summary>
    /// Helper Method to Create Ui
    /// </summary>
    private void CreateUi()
    {
        CreateLabels();
        CreateGrid();
        CreateTextBox();
    } //CreateUI

    /// <summary>
    /// Helper method to create labels
    /// </summary>
    private void CreateLabels()
    {
        // Both labels are created here, but only the preset label is packed now; the custom label
        // is packed after the grid in CreateGrid so it sits between the buttons and the entry.
        presetUnitsLabel = CreateUnitTypeLabel();
        customUnitsLabel = CreateUnitTypeLabel();
        Add(presetUnitsLabel);
    } //CreateLabels

    /// <summary>
    /// Helper Method to create unit type label
    /// </summary>
    /// <returns>A default instance of <see cref="Label"/></returns>
    private static Label CreateUnitTypeLabel()
    {
        return new Label
        {
            HeightRequest = 15,
            Halign = Align.Start,
            MarginBottom = 3,
            MarginTop = 12,
        };
    } //CreateUnitTypeLabel

    /// <summary>
    /// Helper Method to Create Grid
    /// </summary>
    private void CreateGrid()
    {
        //instantiates a grid to which sequential buttons will be added to
        unitTypesGrid = new Grid
        {
            ColumnSpacing = 4,
            RowSpacing = 4
        };
        //Adds the unit buttons here;
        Add(unitTypesGrid);
        // Packing order in this VBox sets the on-screen order: preset label, button grid, custom
        // label, then the entry.
        Add(customUnitsLabel);
    } //CreateGrid

    /// <summary>
    /// Helper Method to Create unitEntry Textbox
    /// </summary>
    private void CreateTextBox()
    {
        unitsEntry = new NoClickThroughEntry
        {
            Halign = Align.Start,
            WidthChars = 4,
            MaxLength = 4,
            WidthRequest = 72,
            HeightRequest = 22
        };
        Add(unitsEntry);
    } //CreateTextBox

    /// <summary>
    /// Helper Method to Setup Css
    /// </summary>
    private void SetupCss()
    {
        var cssApplier = new ThemeCssProvider(CssUnitsViewStyles, null);
        // The provider is owned by this view and released with the other disposables.
        _disposables.Add(cssApplier);

        cssApplier.ThemeWidget(presetUnitsLabel, "velbebex_medium_font_size", false);
        cssApplier.ThemeWidget(customUnitsLabel, "velbebex_medium_font_size", false);
        cssApplier.ThemeWidget(unitsEntry, 
                                        new[] { "velbebex_medium_font_size", "units_entry" }, 
                                        false);
    } //SetupCss

    /// <summary>
    /// Helper Method to Setup Bindings
    /// </summary>
    private void SetupBindings()
    {
        _disposables.Add(presetUnitsLabel.Localize("Probes.PresetUnits"));
        _disposables.Add(customUnitsLabel.Localize("Probes.CustomUnits"));
        var changeUnitsTextBox = Observable.FromEventPattern<EventHandler, EventArgs>(
              h => unitsEntry.Changed += h,
              h => unitsEntry.Changed -= h
          );   
        _disposables.Add(
            unitsEntry.AttachProperty(
                _viewModel,
                () => unitsEntry.Text,
                changeUnitsTextBox,
                () => _viewModel.Unit)
        );

        // Each change to IsUnitValid swaps the entry between the valid and invalid border classes.
        _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsUnitValid, UpdateUnitsWidgetValidationState));

        _viewModel.UnitTypes.CollectionChanged += UnitTypesOnCollectionChanged;
        // The handler is attached directly to the collection, so this detaches it on dispose;
        // without it the view model would keep this view reachable.
        _disposables.Add(Disposable.Create(() => _viewModel.UnitTypes.CollectionChanged -= UnitTypesOnCollectionChanged));
        // Items already in the collection are laid out once here, because CollectionChanged only
        // reports items added later.
        HandleUnitTypesCollectionChangedEvent(_viewModel.UnitTypes);
    }
    #region UnitTypes events
    /// <summary>
    /// Only Add and Remove change the grid; Replace, Move and Reset leave it as it is.
    /// </summary>
    private void UnitTypesOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs eventArgs)
    {
        switch (eventArgs.Action)
        {
            case NotifyCollectionChangedAction.Add:
                HandleUnitTypesCollectionChangedEvent(eventArgs.NewItems);
                break;
            case NotifyCollectionChangedAction.Remove:
                HandleUnitTypesCollectionRemovedEvent(eventArgs.OldItems);
                break;
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
                break;//Nothing to do as of now;
            default:
                throw new ArgumentOutOfRangeException(nameof(eventArgs));
        } 
    } //UnitTypesOnCollectionChanged

    /// <summary>
    /// Buttons are placed row by row, four per row, continuing from the last position used. With
    /// the fifth item (index 4), _column wraps from 4 to 0 and _row becomes 1.
    /// </summary>
    private void HandleUnitTypesCollectionChangedEvent(IEnumerable newItems)
    {       
        var views = newItems.OfType<UnitSourceItemViewModel>()
            .Select(unitSourceItemViewModel
                => (unitSourceItemViewModel,
                    _viewLocator.CreateView(unitSourceItemViewModel.GetType(), unitSourceItemViewModel) as Widget));

        foreach (var view in views)
        {
            var viewModel = view.unitSourceItemViewModel;
            var viewWidget = view.Item2;
            // Dictionary.Add throws if the same item view model is added twice.
            viewLookup.Add(viewModel, viewWidget);
            
            // Removal never rewinds _column and _row, so buttons added after a removal go after
            // the last used cell, and the emptied cell is left unfilled.
            unitTypesGrid.Attach(viewWidget, _column, _row, 1, 1);
            
            if (++_column >= NumberOfUnitTypesPerRow)
            {
                _column = 0;
                _row++;
            }
        }
    } //HandleUnitTypesCollectionChangedEvent

    private void HandleUnitTypesCollectionRemovedEvent(IList oldItems)
    {
        var views = oldItems.OfType<UnitSourceItemViewModel>()
                                 .Where(viewModel => viewLookup.ContainsKey(viewModel))
                                 .Select(viewModel => viewLookup[viewModel])
                                 .Where(view => view != null);
        // The removed widget is disposed, and its entry is taken out of viewLookup.
        foreach (var view in views)
        {
            unitTypesGrid.Remove(view);
            view.Dispose();
        }
        foreach (var oldItem in oldItems.OfType<UnitSourceItemViewModel>()) viewLookup.Remove(oldItem);
    } //HandleUnitTypesCollectionRemovedEvent
    #endregion
    #region View Updates
    /// <summary>
    /// Only one of the two border classes is kept on the entry at a time; AddClass has no effect if
    /// the class is already present.
    /// </summary>
    private void UpdateUnitsWidgetValidationState(bool isUnitValid)
    {
        if (isUnitValid)
        {
            if (unitsEntry.StyleContext.HasClass("invalid"))
            {
                unitsEntry.StyleContext.RemoveClass("invalid");
            } //if

            unitsEntry.StyleContext.AddClass("valid");
        } //if
        else
        {
            if (unitsEntry.StyleContext.HasClass("valid"))
            {
                unitsEntry.StyleContext.RemoveClass("valid");
            }//if

            unitsEntry.StyleContext.AddClass("invalid");
        }//else                
    } //UpdateUnitsWidgetValidationState

    #endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposables.Dispose();
            // Item widgets are disposed only on the disposing path.
            foreach (var view in viewLookup.Values) view.Dispose();
        } //if

        base.Dispose(disposing);
    }//Dispose
}//ProbeUnitsView
