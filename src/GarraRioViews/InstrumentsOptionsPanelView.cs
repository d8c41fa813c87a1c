/*
 * Builds the instruments options panel. Each instrument view model that has a registered view gets
 * that view placed in a three-column grid, and the grid is shown inside a ThemedSlider, which
 * becomes the panel content. The title is localized in Bind, which runs after Initialise. The
 * created views and the slider are disposed with the panel.
 */
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Controls.Themed;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;

namespace GarraRioViews;

/// <summary>View for the Instruments option panel.</summary>
internal sealed class InstrumentsOptionsPanelView : OptionsPanelViewBase<InstrumentsOptionsPanelViewModel>
{
    #region Constructors

    /// <summary>Public constructor for the InstrumentsOptionsPanelView class.</summary>
    public InstrumentsOptionsPanelView(InstrumentsOptionsPanelViewModel viewModel)
        : base(viewModel, false)
    {
        _instrumentsOptionsPanelViewModel = viewModel;

        Initialise();

        Bind();
    }

    #endregion

    #region Fields

    private readonly InstrumentsOptionsPanelViewModel _instrumentsOptionsPanelViewModel;

    private readonly CompositeDisposable _disposable = new ();

    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

    private ThemedSlider _scrollableContentPanel;

    #endregion

    /// <summary>
    /// Holds the instrument views; it is filled only in Initialise.
    /// </summary>
    private Grid _grid;

    #region Private Methods

    [MemberNotNull(nameof(_scrollableContentPanel))]
    private void Initialise()
    {
        _scrollableContentPanel = new ThemedSlider(true, false, false)
                                  {
                                      Hexpand = true,
                                      MarginBottom = 6,
                                  };
       _disposable.Add(_scrollableContentPanel);

        // With homogeneous rows and columns, every instrument gets a cell of the same size.
        _grid = new Grid
                {
                    ColumnHomogeneous = true,
                    ColumnSpacing = 0,
                    RowHomogeneous = true,
                    RowSpacing = 0,
                    MarginTop = 10,
                    MarginLeft = 9,
                    MarginRight = 1,
                    MarginBottom = 10,
                    Halign =  Align.Fill,
                    Hexpand = true,
                    Valign =  Align.Start,
                };

        // Copied to an array so that each instrument keeps a fixed index, which decides its cell.
        var instruments = _instrumentsOptionsPanelViewModel.Instruments.ToArray();

        for (var index = 0; index < instruments.Length; index++)
        {
            var instrumentoptionsPanelViewModel = instruments[index];
            // An instrument with no registered view is skipped, but index still advances, so its
            // cell stays empty.
            if (_viewLocator.IsRegistered(instrumentoptionsPanelViewModel.GetType()))
            {
                var instrumentoptionsPanelView = _viewLocator.CreateView(instrumentoptionsPanelViewModel.GetType(), instrumentoptionsPanelViewModel) as Widget;
                if (instrumentoptionsPanelView is not null)
                {
                    _disposable.Add(instrumentoptionsPanelView);
                    // Cells fill left to right, three per row: index 2 goes to column 2 of row 0,
                    // and index 4 goes to column 1 of row 1.
                    _grid.Attach(instrumentoptionsPanelView, index % 3, index / 3, 1, 1);
                }
            }
        }

        // The grid goes into the slider through a viewport, which lets the grid scroll inside the
        // panel.
        _scrollableContentPanel.AddWithViewport(_grid);
        SetContent(_scrollableContentPanel);
    }

    [MemberNotNull(nameof(_scrollableContentPanel))]
    private void Bind()
    {
        _disposable.Add(this.Localize(() => Title, "Toolbars.Instruments.Label"));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
