/*
 * Assembles the logic-trigger panel from child views that the view locator builds for each child
 * view model: gate, included sources and sources in rows 0 to 2, and a content grid in row 3. The
 * content grid holds the threshold mode across both columns, the two thresholds side by side, then
 * hysteresis and direction, and is shown only while IsAnalog is true.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

public class LogicTriggerView : Grid {
  private Grid _contentGrid;
  private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
  private readonly LogicTriggerViewModel _viewModel;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();

  #region Constructor

  public LogicTriggerView(LogicTriggerViewModel vm) {
    _viewModel = vm;
    InitializeComponent();
    InitialLocalization();
    _viewModel.Invalidate();
  }

  #endregion

  #region Initialization

  /// <summary>
  /// If any checked view (every one except direction) is null, the method returns before anything
  /// is attached, leaving this grid empty. Only the sources view is added to the disposables.
  /// </summary>
  private void InitializeComponent() {
            
    Valign        = Align.Start;
    Vexpand       = false;
    Halign        = Align.Fill;
    Hexpand       = true;
    MarginTop     = 15;

    // load content
    _contentGrid = new Grid {
                    ColumnHomogeneous = true,
                    ColumnSpacing     = 10,
                    RowSpacing        = 15
                  };

    _contentGrid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 2, 1);

    var logicTriggerGateView = _viewLocator.CreateView(_viewModel.TriggerLogicGateViewModel.GetType(), _viewModel.TriggerLogicGateViewModel) as Widget;
    var includedSourcesView = _viewLocator.CreateView(_viewModel.IncludedSourcesViewModel.GetType(), _viewModel.IncludedSourcesViewModel) as Widget;
    var logicTriggerSourcesView = _viewLocator.CreateView(_viewModel.SourcesViewModel.GetType(), _viewModel.SourcesViewModel) as Widget;
    var logicTriggerThresholdModeView = _viewLocator.CreateView(_viewModel.ThresholdModeViewModel.GetType(), _viewModel.ThresholdModeViewModel) as Widget;
    var logicTriggerThreshold1View = _viewLocator.CreateView(_viewModel.Threshold1ViewModel.GetType(), _viewModel.Threshold1ViewModel) as Widget;
    var logicTriggerThreshold2View = _viewLocator.CreateView(_viewModel.Threshold2ViewModel.GetType(), _viewModel.Threshold2ViewModel) as Widget;
    var logicTriggerHysteresisView = _viewLocator.CreateView(_viewModel.LogicTriggerHysteresisViewModel.GetType(), _viewModel.LogicTriggerHysteresisViewModel) as Widget;
    var logicTriggerDirectionView = _viewLocator.CreateView(_viewModel.LogicTriggerDirectionViewModel.GetType(), _viewModel.LogicTriggerDirectionViewModel) as Widget;
        
    if ( logicTriggerGateView == null           ||
         includedSourcesView == null            ||
         logicTriggerSourcesView == null        ||
         logicTriggerThresholdModeView == null  ||
         logicTriggerThreshold1View == null     ||
         logicTriggerThreshold2View == null     ||
         logicTriggerHysteresisView == null )
      return;

    _contentGrid.Attach(logicTriggerThresholdModeView, 0, 0, 2, 1);
    _contentGrid.Attach(logicTriggerThreshold1View   , 0, 1, 1, 1);
    _contentGrid.Attach(logicTriggerThreshold2View   , 1, 1, 1, 1);
    _contentGrid.Attach(logicTriggerHysteresisView   , 0, 2, 1, 1);
    _contentGrid.Attach(logicTriggerDirectionView    , 0, 3, 2, 1);

    Attach(logicTriggerGateView , 0, 0, 1, 1);
    Attach(includedSourcesView  , 0, 1, 1, 1);
    Attach(logicTriggerSourcesView   , 0, 2, 1, 1);
    Attach(_contentGrid              , 0, 3, 1, 1);

    _disposables.Add(logicTriggerSourcesView);
  }

  #endregion

  #region Localization

  private void InitialLocalization() {
    // Visible
    _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAnalog, SetContentVisible));
  }

  #endregion

  #region Dispose
    
  protected override void Dispose(bool disposing){
    if (disposing)
      _disposables.Dispose();

    base.Dispose(disposing);
  }

  #endregion

  #region Globalization Setup

  private void SetContentVisible(bool a) {
    // NoShowAll keeps the panel's ShowAll from showing the hidden grid; shown, its children show.
    _contentGrid.NoShowAll = !a;
    if (a)
      _contentGrid.ShowAll();
    else
      _contentGrid.Hide();
  }

  #endregion
}
