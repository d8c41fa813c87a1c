/*
 * Shows the threshold-mode choice of a logic trigger as a label over a horizontal multi-state row
 * bound to CurrentValue and Choices, with each choice labelled through the
 * Triggers.ThresholdMode.{0} key pattern. Sensitivity follows IsAvailable, and the view hides
 * itself when there is nothing to choose.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

public class LogicTriggerThresholdModeView : Grid {
  private Label _label;
  private MultiStateListRow<LogicTriggerThresholdModeViewModel> _choicesRow;
  private readonly LogicTriggerThresholdModeViewModel _viewModel;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();


  #region Constructor

  public LogicTriggerThresholdModeView(LogicTriggerThresholdModeViewModel vm) {
    _viewModel = vm;

    InitializeComponent();
    InitialLocalization();
    _viewModel.Invalidate();
  }

  #endregion

  #region Initialization

  private void InitializeComponent() {
    MarginTop = 15;
        
    _label = new Label {
      Halign = Align.Start,
      HeightRequest = 15,
      MarginBottom = 5
    };

    _choicesRow = new MultiStateChannelRow<LogicTriggerThresholdModeViewModel>(_viewModel, vm => vm.CurrentValue, vm => vm.Choices, "Triggers.ThresholdMode.{0}", null, MultiStateListOrientation.Horizontal, null, true, 3, true){
                                                                                                              Halign        = Align.Fill,
                                                                                                              Hexpand       = true,
                                                                                                              Valign        = Align.Start,
                                                                                                              RowHeight     = 22
                                                                                                            };
        
    // add to disposable
    _disposables.Add(_label);
    _disposables.Add(_choicesRow);

    // LogicTriggerThresholdModeView
    Attach(_label, 0, 0, 1, 1);
    Attach(_choicesRow, 0, 1, 1, 1);
        
    StyleUI();
  }
    
  private void StyleUI() {
    var cssProvider = new ThemedCssProvider();
    _disposables.Add(cssProvider);
    cssProvider.ThemeWidget(_label);
  }

  #endregion

  #region Localization

  private void InitialLocalization() {
    _disposables.Add(_label.Localize("Triggers.LogicTriggerThresholdMode", false));

    _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, SetSensitive));
    _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Choices, UpdateVisibility));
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

  private void SetSensitive(bool a) {
    Sensitive = a;
  }

  private void UpdateVisibility(ObservableCollection<string> a) {
    // With zero or one choice the view is hidden, and NoShowAll keeps a parent's ShowAll from
    // showing it again; with two or more it is visible. For example, Count 1 gives NoShowAll true
    // and Visible false, while Count 3 gives false and true.
    NoShowAll = a.Count <= 1;
    Visible = a.Count > 1;
  }

  #endregion
}
