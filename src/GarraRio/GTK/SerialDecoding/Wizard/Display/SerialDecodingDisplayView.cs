/*
 * Lays out the display step as a single column: a name entry at the top, then a nested grid, then
 * a time-rulers panel. The nested grid holds the graph-format, table-format and table-contents
 * panels. Each child view is created through the view locator from its view model's runtime type,
 * with that view model as the constructor argument; the table-contents view also receives true so
 * that its label is shown. If the name view or either format view cannot be created, building
 * stops early and the later parts are left out.
 */
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display
{
  public class SerialDecodingDisplayView : Grid
  {
    private readonly SerialDecodingDisplayViewModel          _viewModel;
    private readonly IViewLocator                            _viewLocator           = VelbebexIoC.Default.Resolve<IViewLocator>();
    private readonly CompositeDisposable                     _disposable            = new CompositeDisposable();
    private          SerialDecodingNameOptionView            _nameOptionView;
    private          Widget                                  _graphView;
    private          Widget                                  _tableView;

    public SerialDecodingDisplayView(SerialDecodingDisplayViewModel vm)
    {
      _viewModel             = vm;
      ColumnHomogeneous      = true;

      BuildView();
      RegisterLocalisations();
    }

    private void BuildView()
    {
      SetSizeRequest(LayoutConstants.DefaultSize.Width, LayoutConstants.DefaultSize.Height);

      _nameOptionView = _viewLocator.CreateView(_viewModel.SerialDecodingNameOptionViewModel.GetType(),
                                                new object[] { _viewModel.SerialDecodingNameOptionViewModel }) as SerialDecodingNameOptionView;

      // Without the name view, nothing at all is attached to this grid.
      if (_nameOptionView is null)
      {
        return;
      }

      _disposable.Add(_nameOptionView);
      _nameOptionView.MarginTop = 10;
      SetMargins(_nameOptionView, true);
      Attach(_nameOptionView, 0, 0, 1, 1);

      var contentsArea = new Grid
      {
        Valign  = Align.Start,
        Vexpand = false,
      };
      
      Attach(contentsArea, 0, 1, 1, 1);
      contentsArea.ColumnHomogeneous = true;

      _graphView = _viewLocator.CreateView(_viewModel.GraphDisplayFormatViewModel.GetType(),
                                           new object[] { _viewModel.GraphDisplayFormatViewModel }) as Widget;

      _tableView = _viewLocator.CreateView(_viewModel.TableDisplayFormatViewModel.GetType(),
                                           new object[] { _viewModel.TableDisplayFormatViewModel }) as Widget;

      var tableContentsView = _viewLocator.CreateView(_viewModel.TableContentsViewModel.GetType(),
                                                      new object[] { _viewModel.TableContentsViewModel, true }) as Widget;

      // Stops before attaching anything to the contents grid or creating the time-rulers view.
      if (_graphView is null || _tableView is null)
      {
        return;
      }

      // The contents grid has homogeneous columns. The two format panels span both columns and so
      // take the full width.
      contentsArea.Attach(_graphView, 0, 0, 2, 1);
      contentsArea.Attach(_tableView, 0, 1, 2, 1);
      // Spans one of the two equal columns, so the table-contents panel takes half the contents
      // width.
      contentsArea.Attach(tableContentsView, 0, 2, 1, 1);

      var timeRulersView = _viewLocator.CreateView(_viewModel.TimeRulers.GetType(),
                                                   new object[] { _viewModel.TimeRulers }) as Widget;

      // Placed on row 4 of the outer grid; rows 2 and 3 are left empty.
      Attach(timeRulersView, 0, 4, 1, 1);

      SetMargins(_graphView, true);
      SetMargins(_tableView, true);
      // The table-contents panel is the only child placed without a right margin.
      SetMargins(tableContentsView, false);
      SetMargins(timeRulersView, true);

      _disposable.Add(_graphView);
      _disposable.Add(_tableView);
      _disposable.Add(tableContentsView);
      _disposable.Add(timeRulersView);
    }

    /// <summary>
    /// Gives a widget 15 below and 10 on the left. The right margin is 10 unless hasRightMargin is
    /// false, in which case it is 0.
    /// </summary>
    private void SetMargins(Widget widget, bool hasRightMargin = true)
    {
      widget.MarginBottom = 15;
      widget.MarginLeft   = 10;
      widget.MarginRight  = hasRightMargin ? 10 : 0;
    }

    private void RegisterLocalisations()
    {
    }
    
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
