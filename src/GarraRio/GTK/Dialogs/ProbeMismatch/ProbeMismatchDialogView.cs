/*
 * Shows a lightbox dialog that lists probe mismatches, with one item view per entry of the view
 * model's MismatchItemList. The list sits under a header row with Expected and Found column titles
 * and above a bar with a checkbox, a Force button and a Cancel button. The constructor builds the
 * widget tree first and binds events second, because binding needs the buttons and the item
 * container to exist. Item views come from the view locator and are kept in _itemViews, keyed by
 * their view model, so later Add and Remove notifications from the list can find or drop the
 * matching widget. Every binding, subscription and themed provider goes into _disposables, which
 * Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Dialogs.ProbeMismatch;

public class ProbeMismatchDialogView : LightBoxView
{
    private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName)!;

    private readonly CompositeDisposable _disposables = [];

    private readonly ProbeMismatchDialogViewModel _viewModel;

    // UI widgets
    private FixedButton _forceButton = null!;
    private FixedButton _cancelButton = null!;
    private VBox _mismatchItemsContainer = null!;
    private CheckButton _checkButton = null!;

    private const string ProbeMismatchDialogCss =
            """

            .pmdv_lightbox_content {
              border-bottom-left-radius: {{$largeCornerRadius}};
              border-bottom-right-radius: {{$largeCornerRadius}};
            }

            .buttonBox {
              background-color: {{BackwashColor}};
            }

            .checkboxButton {
              font-size: {{$mediumFont}};
            }

            """;

    /// <summary>
    /// Maps each shown item view model to its widget. The key check in AddMismatchItem keeps one
    /// widget per view model, and RemoveMismatchItem and Dispose look widgets up here.
    /// </summary>
    private readonly Dictionary<ViewModelBase, Widget> _itemViews = [];
    private readonly int _dialogWidth = 540;
    /// <summary>
    /// Height of one item row, used only to size the scroll area in AddWidgets.
    /// </summary>
    private readonly int _itemHeight = 116;
    private readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName)!;

    public ProbeMismatchDialogView(ProbeMismatchDialogViewModel vm) : base(vm)
    {
        _viewModel = vm;
        // AddWidgets must run first, because BindEvents attaches to _forceButton, _cancelButton
        // and _checkButton and packs items into _mismatchItemsContainer, all of which are assigned
        // there.
        AddWidgets();
        BindEvents();
    }

    private void AddWidgets()
    {
        // The requested height covers at most four rows and is taken once from the count at
        // construction. For example, 2 items give 2 × 116 = 232, 6 items give min(6, 4) × 116 =
        // 464, and items added later leave it unchanged.
        ThemedSlider present_slider = new(true, false, false)
        {
            Vexpand = true, Valign = Align.Fill,
            HeightRequest = Math.Min(_viewModel.MismatchItemList.Count, 4) * _itemHeight,
        };
        _disposables.Add(present_slider);
        _mismatchItemsContainer = new() { Vexpand = true, Valign = Align.Start };
        present_slider.Add(_mismatchItemsContainer);

        var expectedFoundLableContainer = GetExpectedFoundLableContainer();
        var buttonContainer = GetButtonContainer();

        VBox rootVContainer = new() { Vexpand = true, Valign = Align.Fill, Margin = 2 };
        VBox contentDivbox = Content;

        var hbox = new Box(Orientation.Horizontal, 0);
        contentDivbox.Add(hbox);
        hbox.Add(rootVContainer);

        // Header, item area and button bar stack from top to bottom. Only the slider is packed to
        // expand, so any extra height goes to the item list.
        rootVContainer.PackStart(expectedFoundLableContainer, false, true, 5);
        rootVContainer.PackStart(present_slider, true, true, 0);
        rootVContainer.PackStart(buttonContainer, false, false, 0);

        ShowAll();
        WidthRequest = _dialogWidth;
        ApplyStyles();
    }

    private Widget GetExpectedFoundLableContainer()
    {
        Grid container = new() { ColumnHomogeneous = false, MarginLeft = 5, MarginRight = 20 };

        EventBox expectedLableContainer = new() { WidthRequest = 160, MarginLeft = 110 };
        Label expectedLabel = new("Expected") { Halign = Align.Fill, Hexpand = true, Justify = Justification.Center };
        // The literal text is only the initial label; the Localize binding is added to
        // _disposables so it is released with the view.
        _disposables.Add(expectedLabel.Localize("LoadAndSave.ProbeMismatchExpectedColumnTitleText"));
        expectedLableContainer.Add(expectedLabel);

        EventBox foundLableContainer = new() { WidthRequest = 160, MarginRight = 110 };
        Label foundLabel = new("Found") { Halign = Align.Fill, Hexpand = true, Justify = Justification.Center};
        _disposables.Add(foundLabel.Localize("LoadAndSave.ProbeMismatchFoundColumnTitleText"));
        foundLableContainer.Add(foundLabel);

        container.Attach(expectedLableContainer, 0, 0, 1, 1);
        container.Attach(foundLableContainer, 1, 0, 1, 1);

        return container;
    }

    private Widget GetButtonContainer()
    {
        HBox buttonContainer = new() { Vexpand = false };

        _checkButton = new() { Valign = Align.Center };
        _disposables.Add(_checkButton.Localize("Probes.ShowMismatchDialogOnlyForBncProbes"));

        _forceButton = new FixedButton(string.Empty, true, true)
        {
            HeightRequest = 22,
            WidthRequest = 150,
            MarginTop = 5,
            MarginBottom = 5,
        };
        _disposables.Add(_forceButton);
        _disposables.Add(_forceButton.Localize("LoadAndSave.ForceButtonText"));
        _cancelButton = new FixedButton(string.Empty, true, true)
        {
            MarginLeft = 6,
            MarginRight = 6,
            MarginTop = 5,
            MarginBottom = 5,
            HeightRequest = 22,
            WidthRequest = 93,
        };
        _disposables.Add(_cancelButton);
        _disposables.Add(_cancelButton.Localize("CommonTerms.Cancel"));

        // The checkbox sits at the left. With PackEnd the first packed child takes the far end, so
        // Cancel is rightmost and Force sits just left of it.
        buttonContainer.PackStart(_checkButton, false, false, 0);
        buttonContainer.PackEnd(_cancelButton, false, false, 0);
        buttonContainer.PackEnd(_forceButton, false, false, 0);

        using ThemeCssProvider evaluator = new(ProbeMismatchDialogCss, null);
        // The evaluator is disposed when this method returns, after both widgets are themed.
        evaluator.ThemeWidget(_checkButton, "checkboxButton");
        evaluator.ThemeWidget(buttonContainer, "buttonBox");
        return buttonContainer;
    }

    private void ApplyStyles()
    {
        var cssProvider = new ThemedCssProvider();
        _disposables.Add(cssProvider);

        var evaluator = new ThemeCssProvider(ProbeMismatchDialogCss, null);
        _disposables.Add(evaluator);
        // Rounds the bottom corners of the lightbox content area using the pmdv_lightbox_content
        // rule from the shared CSS.
        evaluator.ThemeWidget(Content, "pmdv_lightbox_content", false);
    }

    private void BindEvents()
    {
        // Force and Cancel run the view model's Run and Cancel through attached observers, which
        // are released with the other disposables.
        _disposables.Add(_forceButton.AttachObserver(_viewModel.Run));
        _disposables.Add(_cancelButton.AttachObserver(_viewModel.Cancel));

        _checkButton.Clicked += OnCheckbutnButtonCliecked;
        _disposables.Add(Disposable.Create(() => _checkButton.Clicked -= OnCheckbutnButtonCliecked));

        // Items already in the list are shown before subscribing, so the CollectionChanged handler
        // only sees changes made after this point.
        foreach (ProbeMismatchItemViewModel mismatchItem in _viewModel.MismatchItemList)
        {
            AddMismatchItem(mismatchItem);
        }

        _viewModel.MismatchItemList.CollectionChanged += ProbMismatchItemDictionaryChanged;

        // Falls back to an empty title when the localizer returns nothing for the key.
        Title.Text = _localizer.GetObject("LoadAndSave.ProbeMismatchTitleText")?.ToString() ?? "";
        _checkButton.Active = _viewModel.ShowOnlyForBncProbes;
    }

    /// <summary>
    /// Copies the checkbox state to the view model on each click. The box reads
    /// ShowOnlyForBncProbes once in BindEvents and is not updated from it afterwards.
    /// </summary>
    private void OnCheckbutnButtonCliecked(object? sender, EventArgs args) =>
            _viewModel.ShowOnlyForBncProbes = _checkButton.Active;

    private void ProbMismatchItemDictionaryChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Each new entry goes through AddMismatchItem, which ignores nulls and view models
                // that are already shown.
                foreach (ViewModelBase newItem in args.NewItems!)
                {
                    AddMismatchItem(newItem);
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (ViewModelBase oldItem in args.OldItems!)
                {
                    RemoveMismatchItem(oldItem);
                }

                break;
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
                break;
            // Any action outside the enum's defined values throws.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void AddMismatchItem(ViewModelBase? vm)
    {
        // A null or already shown view model is ignored, so a repeated Add notification creates no
        // second widget.
        if (vm is null || _itemViews.ContainsKey(vm)) return;
        var itemView = locator.CreateView(vm.GetType(), vm) as Widget;
        // Every item after the first gets an 8-pixel gap above it; the first stays flush with the
        // top of the container.
        if (_itemViews.Count > 0)
            itemView!.MarginTop = 8;
        _itemViews.Add(vm, itemView!);
        _mismatchItemsContainer.PackStart(itemView!, false, false, 0);
    }

    private void RemoveMismatchItem(ViewModelBase? vm)
    {
        // Unknown or null view models are ignored, so removing the same item twice does nothing
        // the second time.
        if (vm == null || !_itemViews.ContainsKey(vm)) return;
        var itemView = _itemViews[vm];
        // The widget is unpacked before it is disposed, then dropped from the map so a later Add
        // can show that view model again.
        _mismatchItemsContainer.Remove(itemView);
        itemView.Dispose();
        _itemViews.Remove(vm);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Keys are copied to an array because RemoveMismatchItem deletes from _itemViews, and
            // a Dictionary cannot be changed while it is being enumerated.
            foreach (ViewModelBase? key in _itemViews.Keys.ToArray())
            {
                var itemView = _itemViews[key];
                RemoveMismatchItem(key);
                itemView.Dispose();
            }

            // Unsubscribing stops later list changes from reaching this view after it is disposed.
            _viewModel.MismatchItemList.CollectionChanged -= ProbMismatchItemDictionaryChanged;
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
