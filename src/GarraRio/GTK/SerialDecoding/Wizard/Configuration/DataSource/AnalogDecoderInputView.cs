/*
 * Shows one analog decoder input as an optional header label above an inner grid of data-source
 * widgets, one widget per entry in the view model's Sources collection. The constructor builds the
 * layout before BindViewModel fills the inner grid and subscribes to Sources, so the grid exists
 * before any item is attached. Any change to Sources discards every source widget and rebuilds the
 * whole grid in row-major order. The fixed layout and the rebuilt items are owned by separate
 * disposable groups.
 */
namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource;



using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using JetBrains.Annotations;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using GarraRio.GTK.Helpers.Theme;

public class AnalogDecoderInputView : Grid
{
    #region Constants

    /// <summary>
    /// Column count used when no elementsPerRow is given. CreateItems starts a new row after this
    /// many source widgets.
    /// </summary>
    public const int DefaultElementsPerRow = 8;

    #endregion

    #region Dependencies

    [NotNull]
    private readonly AnalogDecoderInputViewModel _viewModel;

    private readonly int _elementCount;

    [NotNull]
    private readonly CompositeDisposable _resources = [];

    /// <summary>
    /// Holds only the per-source widgets, so it can be cleared and refilled on each Sources change
    /// without touching the header or the inner grid.
    /// </summary>
    [NotNull]
    private readonly CompositeDisposable _sourcesResources = [];

    private Grid? _theGrid;
    
    
    [NotNull]
    private readonly Localizer _localizer = VelbebexIoC
        .Default
        .Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    
    [NotNull]
    private readonly IViewLocator _viewLocator = VelbebexIoC
        .Default
        .Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    #endregion

    #region Constructor

    public AnalogDecoderInputView([NotNull] AnalogDecoderInputViewModel vm, int elementsPerRow = DefaultElementsPerRow, bool showHeader = true)
    {
        _viewModel = vm;
        // CreateItems divides by this value, so elementsPerRow must be greater than zero.
        _elementCount = elementsPerRow;
        InitializeComponents(showHeader);
        BindViewModel();
    }

    #endregion

    #region Methods

    public void InitializeComponents(bool showHeader)
    {
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;

        int index = 0;


        if (showHeader)
        {
            Label input = new (GetName(_viewModel.Name, _viewModel.IsRequired)) { Halign = Align.Start, Hexpand = true, Valign = Align.End, HeightRequest = 15, MarginBottom = 5};
            _resources.Add(input);
            Attach(input, 0, index++, 1, 1);

            ThemedCssProvider cssProvider = new ();
            _resources.Add(cssProvider);
            cssProvider.ThemeWidget(input);
        }

        _theGrid = new Grid { Halign = Align.Fill, Hexpand = true, RowSpacing = 5, ColumnSpacing = 4 };
        _resources.Add(_theGrid);
        // The inner grid goes in row 1 when a header is shown and in row 0 otherwise.
        Attach(_theGrid, 0, index, 1, 1);
        ShowAll();
    }

    private string GetName(string name, bool isRequired)
    {
        string optionalKey = _localizer.GetObject("SerialDecoding.Optional") as string;
        string optional = $" ({optionalKey})";
        // For an item named Level that is not required, the result is Level followed by a space
        // and the localized optional word in parentheses.
        return name + (isRequired ?  string.Empty : optional);
    }
    
    
    

    #endregion

    #region Event Handlers

    private void BindViewModel()
    {
        CreateItems();
        _viewModel.Sources.CollectionChanged += SourcesOnCollectionChanged;
    }


    private void SourcesOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        while (_theGrid!.Children.Length != 0)
        {
            _theGrid.Remove(_theGrid.Children[0]);
        }

        // CompositeDisposable.Clear also disposes the widgets it held before CreateItems makes new
        // ones.
        _sourcesResources.Clear();
        CreateItems();
    }

    private void CreateItems()
    {
        for (int index = 0; index < _viewModel.Sources.Count; ++index)
        {
            SerialDecodingDataSourceItemViewModel source = _viewModel.Sources[index];
            Widget? widget = _viewLocator.CreateView(source.GetType(), source) as Widget;
            _sourcesResources.Add(widget!);
            // Placement is row-major: with 8 per row, index 10 goes to column 10 % 8 = 2 and row
            // 10 / 8 = 1.
            _theGrid!.Attach(widget, index % _elementCount, index / _elementCount, 1, 1);
        }
        _theGrid!.ShowAll();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _viewModel.Sources.CollectionChanged -= SourcesOnCollectionChanged;
            _sourcesResources?.Dispose();
            _resources?.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
