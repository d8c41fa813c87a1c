/*
 * Shows the first threshold of a logic trigger as a label above a plus/minus group that wraps a
 * calculator entry bound to Threshold1, limited by Range and shown with three decimals. The view
 * model's Previous and Next are handed to the plus/minus group. A left-button release on the entry
 * opens the calculator popup, and the whole grid follows IsAvailable for sensitivity. The label
 * text is rebuilt from IsWindow, so it changes with that setting. Every widget, subscription and
 * the CSS provider go into one CompositeDisposable that Dispose releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

public class LogicTriggerThreshold1View : Grid {
  private Label _label;
  private PlusMinusGroup _plusMinusGroup;
  private CalculatorEntry<LogicTriggerThreshold1ViewModel> _calculatorEntry;
  private EventBox _eventBox;
  private readonly LogicTriggerThreshold1ViewModel _viewModel;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();


  #region Constructor

  public LogicTriggerThreshold1View(LogicTriggerThreshold1ViewModel vm) {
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
    _calculatorEntry = new CalculatorEntry<LogicTriggerThreshold1ViewModel>(_viewModel, vm => vm.Threshold1, vm => vm.Range, decimalPlaces: 3);

    _eventBox = new EventBox{Child = _calculatorEntry};
    _eventBox.ButtonReleaseEvent += OnEventBoxButtonReleased;
    _disposables.Add(Disposable.Create(UnsubscribeEvents));

    // PlusMinus
    _plusMinusGroup = new PlusMinusGroup(_eventBox, _viewModel.Previous, _viewModel.Next, UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, largeRadius: false, showBorder: true) {
      HeightRequest = 22,
      Halign = Align.Fill,
      Hexpand = true
    };


    // add to disposable
    _disposables.Add(_label);
    _disposables.Add(_calculatorEntry);
    _disposables.Add(_eventBox);
    _disposables.Add(_plusMinusGroup);
        
    // LogicTriggerThreshold1View
    Attach(_label, 0, 0, 1, 1);
    Attach(_plusMinusGroup, 0, 1, 1, 1);
        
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
    _disposables.Add(_label.Localize(() => _label.Text, _viewModel, new Expression<Func<object>>[] { () => _viewModel.IsWindow }, FormatThresholdLabel));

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

  private static readonly Localizer LocalizerInstance = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

  /// <summary>
  /// Registered in the disposables right after the handler is attached, so disposing the view also
  /// detaches it from the event box.
  /// </summary>
  private void UnsubscribeEvents() {
    // ReSharper disable once DelegateSubtraction
    _eventBox.ButtonReleaseEvent -= OnEventBoxButtonReleased; 
  }

  /// <summary>
  /// args is not used; the text depends only on IsWindow, which is why that property is passed as
  /// the refresh trigger in InitialLocalization.
  /// </summary>
  private string FormatThresholdLabel(object[] args) {
    return "\\{}" + LocalizerInstance.GetString(TriggerLocalisations.ThresholdLabelConverter(_viewModel.IsWindow));
  }

  private void SetSensitive(bool a) {
    Sensitive = a;
  }

  #endregion
}
