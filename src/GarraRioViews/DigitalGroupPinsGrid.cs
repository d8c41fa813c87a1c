/*
 * Builds the editor for which pins belong to a digital group and in what order. Stacked in six
 * columns are a title with an MSB marker, a sub-grid of included pin rows, an LSB marker with a
 * reverse button, and a sub-grid of excluded pin rows. The grid listens to the view model's two
 * pin collections. Most changes discard and rebuild the affected sub-grid, while a Move in the
 * included list rebinds the existing rows in place. Each sub-grid's rows belong to their own
 * CompositeDisposable, so a rebuild releases them without touching the rest.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DigitalChannels.Groups;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.ButtonExtensions;
using static Velbebex.Helpers.Extensions.CompositeDisposableExtensions;

namespace GarraRioViews;

#pragma warning disable CS8861

internal sealed class DigitalGroupPinsGrid : Grid
{
    private readonly DigitalGroupPinsViewModel pinsViewModel;
    private Grid includedPinsGrid;
    private static readonly Velbebex.MVVM.ViewLocation.IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>(VelbebexIoC.DefaultInstanceName);
    /// <summary>
    /// Clear on this collection disposes the held rows but keeps the collection usable for the next
    /// rebuild.
    /// </summary>
    private readonly CompositeDisposable includedPinDisposables;
    private Grid excludedPinsGrid;
    private readonly CompositeDisposable excludedPinDisposables;
    private Label msbLabel;
    private Label lsbLabel;
    private ThemedImageButton reverseButton;
    private Label titleLabel;
    private const string Css = @"
        .bordered-image-button {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
        }

        .bordered-image-button:hover {
          background-color: {{ButtonHoverBackgroundColor}};
        }

        .small-label {
          font-size: {{$smallFont}};
        }";
    private readonly CompositeDisposable disposables = new ();
    /// <summary>
    /// Included rows in display order, kept parallel to IncludedPinViewModels so a Move can pair
    /// each row with the view model now at its index.
    /// </summary>
    private readonly List<DigitalGroupPinRow> includedPinRows = new ();


    public DigitalGroupPinsGrid(DigitalGroupPinsViewModel viewModel)
    {
        pinsViewModel = viewModel;
        includedPinDisposables = new CompositeDisposable();
        excludedPinDisposables = new CompositeDisposable();
        InitializeComponent();
        InitializeDataBindings();
        InitializeTheme();
    }


    /// <summary>
    /// Excluded pins are rebuilt in full for every change; ShowAll then shows the new rows, while
    /// each row's NoShowAll keeps its chosen move-button visibility.
    /// </summary>
    private void OnExcludedPinsChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        RebuildExcludedPins();
        ShowAll();
    }


    private void OnIncludedPinsChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Reset:
                RebuildIncludedPins();
                break;
            case NotifyCollectionChangedAction.Move:
                // A Move leaves the count unchanged, so zipping rebinds row i to view model i
                // without new widgets. For example, after the pin at index 2 moves to 0, row 0
                // shows that pin and rows 1 and 2 show the pins that were at 0 and 1.
                foreach ((DigitalGroupPinViewModel pinViewModel, DigitalGroupPinRow pinRow) in pinsViewModel.IncludedPinViewModels.Zip(includedPinRows, Tuple.Create))
                    pinRow.UpdatePin(pinViewModel);
                break;
            default:
                // Any other action, including Replace, throws.
                throw new ArgumentOutOfRangeException();
        }
        ShowAll();
    }


    /// <summary>
    /// Each step fills its own grid row: title and MSB in row 0, included pins in row 1, LSB and
    /// reverse in row 2, excluded pins in row 3. The later binding and theme steps need the labels
    /// and button created here.
    /// </summary>
    private void InitializeComponent()
    {
        ColumnHomogeneous = true;
        RowSpacing = 5;
        WidthRequest = 190;
        MarginRight = 5;
        InitializeViewAddAndArrangeChannels();
        RebuildIncludedPins();
        InitializeViewPinsLsbMsb();
        RebuildExcludedPins();
    }


    private void InitializeDataBindings()
    {
        disposables.Add(titleLabel.Localize("DigitalPorts.AddAndArrangeChannels"));
        
        disposables.Add(msbLabel.Localize("DigitalPorts.Msb"));
        disposables.Add(lsbLabel.Localize("DigitalPorts.Lsb"));
        ((INotifyCollectionChanged)pinsViewModel.IncludedPinViewModels).CollectionChanged += OnIncludedPinsChanged;
        // Each collection subscription is paired with an unsubscribe action, so disposing the grid
        // detaches it from the view model.
        disposables.AddDisposeAction(() => ((INotifyCollectionChanged)pinsViewModel.IncludedPinViewModels).CollectionChanged -= OnIncludedPinsChanged);
        ((INotifyCollectionChanged)pinsViewModel.ExcludedPinViewModels).CollectionChanged += OnExcludedPinsChanged;
        disposables.AddDisposeAction(() => ((INotifyCollectionChanged)pinsViewModel.ExcludedPinViewModels).CollectionChanged -= OnExcludedPinsChanged);
        disposables.Add(reverseButton.AttachObserver(pinsViewModel.ReversePinSignificance));
    }


    private void InitializeViewAddAndArrangeChannels()
    {
        titleLabel = new Label
        {
            Halign = Align.Start
        };
        Attach(titleLabel, 0, 0, 5, 1);
        msbLabel = new Label
        {
            Halign = Align.Center
        };
        Attach(msbLabel, 5, 0, 1, 1);
    }


    private void InitializeViewPinsLsbMsb()
    {
        Attach(new Box(Orientation.Horizontal, 0), 0, 2, 6, 1);
        lsbLabel = new Label
        {
            Halign = Align.Center
        };
        Attach(lsbLabel, 4, 2, 1, 1);
        reverseButton = new ThemedImageButton("IconsImages.MSO_Reverse_Alpha_76x64", false, 20, 20)
        {
            MarginLeft = 5
        };
        disposables.Add(reverseButton);
        Attach(reverseButton, 5, 2, 1, 1);
    }


    private void InitializeTheme()
    {
        var cssProvider = new ThemeCssProvider(Css, null);
        disposables.Add(cssProvider);
        cssProvider.ThemeWidget(msbLabel, "small-label");
        cssProvider.ThemeWidget(lsbLabel, "small-label");
        cssProvider.ThemeWidget(reverseButton, "bordered-image-button");
        
        var provider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
        disposables.Add(provider);
        provider.ThemeWidget(titleLabel);
    }


    private void RebuildIncludedPins()
    {
        // Disposes the previous rows before the old sub-grid is removed and a fresh one takes its
        // place.
        includedPinDisposables.Clear();
        includedPinRows.Clear();
        // On the first call includedPinsGrid is still null: there is nothing to remove.
        if (includedPinsGrid != null) Remove(includedPinsGrid);
        includedPinsGrid = new Grid
        {
            ColumnHomogeneous = true,
            RowSpacing = 5
        };
        foreach (DigitalGroupPinViewModel pinViewModel in pinsViewModel.IncludedPinViewModels.ToArray())
        {
            // Using the current row count as the grid row stacks pins in collection order; the
            // third pin, for example, lands in row 2.
            DigitalGroupPinRow? pinRow = CreatePinRow(includedPinsGrid, pinViewModel, includedPinRows.Count);
            includedPinRows.Add(pinRow!);
            includedPinDisposables.Add(pinRow!);
        }
        Attach(includedPinsGrid, 0, 1, 6, 1);
    }


    private void RebuildExcludedPins()
    {
        excludedPinDisposables.Clear();
        if (excludedPinsGrid != null) Remove(excludedPinsGrid);
        excludedPinsGrid = new Grid
        {
            ColumnHomogeneous = true,
            RowSpacing = 5
        };
        int row = 0;
        foreach (DigitalGroupPinViewModel pinViewModel in pinsViewModel.ExcludedPinViewModels.ToArray())
        {
            DigitalGroupPinRow? pinRow = CreatePinRow(excludedPinsGrid, pinViewModel, row++);
            excludedPinDisposables.Add(pinRow!);
        }
        Attach(excludedPinsGrid, 0, 3, 6, 1);
    }


    /// <summary>
    /// Asks the view locator for a view matching the pin's runtime type. A DigitalGroupPinRow is
    /// attached across six columns at row of g and returned; any other result yields null, and
    /// nothing is attached.
    /// </summary>
    private DigitalGroupPinRow? CreatePinRow(Grid g, DigitalGroupPinViewModel pin, int row)
    {
        if (ViewLocator.CreateView(pin.GetType(), pin) is DigitalGroupPinRow pinRow)
        {
            g.Attach(pinRow, 0, row, 6, 1);
            return pinRow;
        }

        return null;
    }


    /// <summary>
    /// Disposing both pin collections also releases the rows currently shown.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
            includedPinDisposables?.Dispose();
            excludedPinDisposables?.Dispose();
        }

        base.Dispose(disposing);
    }
}
