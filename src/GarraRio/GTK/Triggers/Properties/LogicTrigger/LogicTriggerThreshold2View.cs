/*
 * Shows the second threshold of a logic trigger: a fixed localized label above a plus/minus group
 * around a calculator entry bound to Threshold2 and Range with three decimals. Unlike the
 * first-threshold view, the whole grid is shown only while IsWindow is true, and the entry gets an
 * extra CSS class for its font size. A left-button release on the entry opens the calculator
 * popup, and sensitivity follows IsAvailable. All widgets, subscriptions and the CSS provider are
 * released together in Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;


namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

public class LogicTriggerThreshold2View : Grid {
  private Label _label;
  private PlusMinusGroup _plusMinusGroup;
  private CalculatorEntry<LogicTriggerThreshold2ViewModel> _calculatorEntry;
  private EventBox _eventBox;
  private readonly LogicTriggerThreshold2ViewModel _viewModel;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();


  #region Constructor

  public LogicTriggerThreshold2View(LogicTriggerThreshold2ViewModel vm) {
    _viewModel = vm;

    InitializeComponent();
    InitialLocalization();

    _viewModel.Invalidate();
  }

  #endregion

  #region Initialization

  private void InitializeComponent() {
    _label = new Label {
      Halign = Align.Start,
      HeightRequest = 15,
      MarginBottom = 5
    };

    // CalculatorEntry
    _calculatorEntry = new CalculatorEntry<LogicTriggerThreshold2ViewModel>(_viewModel, vm => vm.Threshold2, vm => vm.Range, decimalPlaces: 3);

    _eventBox = new EventBox{Child = _calculatorEntry};
    _eventBox.ButtonReleaseEvent += OnEventBoxButtonReleased;
    _disposables.Add(Disposable.Create(UnsubscribeEvents));

    // PlusMinus
    _plusMinusGroup = new PlusMinusGroup(_eventBox, _viewModel.Previous, _viewModel.Next, UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, largeRadius: false, showBorder: true){
                                                                                                                                             HeightRequest = 22,
                                                                                                                                             Halign        = Align.Fill,
                                                                                                                                             Hexpand       = true
                                                                                                                                           };



    // add to disposable
    _disposables.Add(_label);
    _disposables.Add(_calculatorEntry);
    _disposables.Add(_eventBox);
    _disposables.Add(_plusMinusGroup);

    // LogicTriggerThreshold2View
    Attach(_label, 0, 0, 1, 1);
    Attach(_plusMinusGroup, 0, 1, 1, 1);

    StyleUI();
  }

  private void StyleUI() {
    var cssProvider = new ThemedCssProvider();
    _disposables.Add(cssProvider);
    cssProvider.ThemeWidget(_label);
    
    _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");
  }

  #endregion

  #region Localization

  private void InitialLocalization() {
    _disposables.Add(_label.Localize("Triggers.Threshold2", false));

    // Visibility follows IsWindow through SetVisible, so while IsWindow is false this threshold
    // stays hidden.
    _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsWindow, SetVisible));
    _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, SetSensitive));
  }

  #endregion

  #region Event Handlers

  private void OnEventBoxButtonReleased(object sender, ButtonReleaseEventArgs args){
    // Only button 1 opens the popup; releases of any other button are ignored.
    if (args.Event.Button != 1)
      return;

    _calculatorEntry.ShowPopup();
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

  private void UnsubscribeEvents() {
    _eventBox.ButtonReleaseEvent -= OnEventBoxButtonReleased; // ReSharper disable once DelegateSubtraction
  }

  private void SetVisible(bool a) {
    // NoShowAll keeps a parent's ShowAll from showing the second threshold of a level source.
    NoShowAll = !a;
    if (a)
      ShowAll();
    else
      Hide();
  }

  private void SetSensitive(bool a) {
    Sensitive = a;
  }

  #endregion
}
