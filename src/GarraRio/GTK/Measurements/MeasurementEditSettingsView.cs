/*
 * Builds the page for editing a measurement's settings from MeasurementEditSettingsViewModel. It
 * stacks labelled controls into the base class's Container in column 0, rows 0 to 7. The
 * second-channel, amplitude-strategy and phase-range rows are decided once at construction from
 * view-model flags. The other rows are always attached and are later shown or hidden by
 * AttachMethodUp subscriptions that react to view-model properties. Every control, localisation
 * binding, CSS provider and subscription goes into one CompositeDisposable, which is released when
 * the widget is disposed.
 */
#nullable disable
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Action = System.Action;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Engineering;
using System.Collections.ObjectModel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Measurements;
using GarraRio.GTK.Measurements.MeasurementEditSettings;
using GarraRio.GTK.Measurements.MeasurementEditSettings.Controls;
using Velbebex.ViewModels.Base;
using GarraRioViews;

namespace GarraRio.GTK.Measurements
{
  public class MeasurementEditSettingsView : MeasurementEditViewBase
  {
    private const string NormalTextCss = "\r\n.crv_normal_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n  color: {{MainWindowForegroundColor}};\r\n}";
    private readonly MeasurementEditSettingsViewModel viewModel;
    /// <summary>
    /// Themes the view itself; labelCssProvider below themes each label made by CreateLabel.
    /// </summary>
    private readonly ThemeCssProvider themeCssProvider;
    private readonly ThemedCssProvider labelCssProvider;
    /// <summary>
    /// Kept as a field so the button-release handler on its wrapping event box can open its popup.
    /// </summary>
    private CalculatorEntry<MeasurementEditSettingsViewModel> hysteresisEntry;
    /// <summary>
    /// Both selection containers are kept as fields so the visibility update methods can reach them
    /// and their children.
    /// </summary>
    private Container measurementWindowSelection;
    private Box measurementScopeSelection;
    /// <summary>
    /// Owns everything this view creates or subscribes to, so one Dispose call in Dispose(bool)
    /// releases all of it.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public MeasurementEditSettingsView(MeasurementEditSettingsViewModel viewModel)
      : base(viewModel)
    {
      this.viewModel = viewModel;
      // Both CSS providers must exist before BuildLayout runs, because BuildLayout and CreateLabel
      // theme widgets through them.
      this.themeCssProvider = new ThemeCssProvider("\r\n.crv_normal_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n  color: {{MainWindowForegroundColor}};\r\n}", null);
      this.disposables.Add((IDisposable)this.themeCssProvider);
      this.labelCssProvider = new ThemedCssProvider();
      this.disposables.Add((IDisposable)this.labelCssProvider);
      // Invalidate is called only after BuildLayout, so every binding and visibility subscription
      // created there already exists when the view model is invalidated.
      this.BuildLayout();
      ((ViewModelBase)viewModel).Invalidate();
    }

    private void BuildLayout()
    {
      this.themeCssProvider.ThemeWidget((Widget)this, new SingleItemList<string>("bordered_box"), false);
      // Row indices are fixed. When an optional row is skipped, its index stays empty and the
      // later rows keep their positions.
      this.Container.Attach(CreateChannelSelection(this.viewModel.InputOneResource, this.viewModel.ChannelChoices), 0, 0, 1, 1);
      // Checked only here, so a later change to IsSecondChannelOptionVisible does not add or
      // remove this row.
      if (this.viewModel.IsSecondChannelOptionVisible)
        this.Container.Attach(CreateChannelSelection(this.viewModel.InputTwoResource, this.viewModel.SecondaryChannelChoices), 0, 1, 1, 1);
      this.measurementScopeSelection = this.CreateMeasurementScopeSelection();
      this.Container.Attach((Widget)this.measurementScopeSelection, 0, 2, 1, 1);
      this.measurementWindowSelection = this.CreateMeasurementWindowSelection();
      this.Container.Attach((Widget)this.measurementWindowSelection, 0, 3, 1, 1);
      // Both conditions must hold: the view model must report the strategy as applicable, and the
      // named feature flag must be enabled.
      if (this.viewModel.AmplitudeStrategyApplicable && FeatureFlag.IsEnabled("AmplitudeStrategyMeasurementUIEnabled", false))
      {
        Widget measurementAmplitudeStrategyView = this.CreateAmplitudeStrategyView();
        this.Container.Attach(measurementAmplitudeStrategyView, 0, 4, 1, 1);
      }
      Widget thresholdLevelControl = this.CreateThresholdLevelControl();
      this.Container.Attach(thresholdLevelControl, 0, 5, 1, 1);
      // Like the second channel row, this one is decided only at build time.
      if (this.viewModel.PhaseRangeUsed)
      {
        Widget verticalRowWithSlider = this.CreatePhaseRangeSelection();
        this.Container.Attach(verticalRowWithSlider, 0, 6, 1, 1);
      }
      Widget signalThresholdSelectionControl = this.CreateSignalThresholdSelection();
      this.Container.Attach(signalThresholdSelectionControl, 0, 7, 1, 1);
      // ShowAll reveals every descendant except those with NoShowAll set. This leaves the
      // measurement window label and control hidden until UpdateMeasurementWindowVisibility
      // decides.
      this.ShowAll();
    }

    /// <summary>
    /// Returns a vertical box holding a localised label above a wrapping multi-state control built
    /// from the given choice collection. The control is laid out in ChannelColumns columns. It
    /// serves both the primary and the secondary channel rows.
    /// </summary>
    private Box CreateChannelSelection(string labelResourceResId, ISynchronizedCollection<MeasurementSourceItemViewModel> source)
    {
      Box box = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel(labelResourceResId);
      box.Add((Widget)label);
      SynchronizedChoiceWrappingMultiStateControl wrappingMultiStateControl = new SynchronizedChoiceWrappingMultiStateControl(87, 22, this.viewModel.ChannelColumns, (ISynchronizedCollection<SynchronizedChoiceItemViewModelBase>)source);
      this.disposables.Add((IDisposable)wrappingMultiStateControl);
      box.Add((Widget)wrappingMultiStateControl);
      return box;
    }

    private Box CreateMeasurementScopeSelection()
    {
      Box measurementScope = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements.scopeLabel.Text");
      measurementScope.Add((Widget)label);
      // Offers the strings in ScopeChoices as a horizontal row, with the selected entry tied to
      // SelectedScope.
      MultiStateListRow<MeasurementEditSettingsViewModel> measurementScopeSelection = new MultiStateListRow<MeasurementEditSettingsViewModel>(this.viewModel, (Expression<Func<MeasurementEditSettingsViewModel, string>>)(viewModel => viewModel.SelectedScope), (Expression<Func<MeasurementEditSettingsViewModel, ObservableCollection<string>>>)(viewModel => viewModel.ScopeChoices), "Measurements.{0}", null, MultiStateListOrientation.Horizontal, null, true, 2, -1, 22, true, true, 0);
      this.disposables.Add((IDisposable)measurementScopeSelection);
      measurementScope.Add((Widget)measurementScopeSelection);
      // The handler ignores the value it is given and rereads IsMeasurementScopeOptionVisible
      // inside UpdateMeasurementScopeVisibility.
      this.disposables.Add(this.viewModel.AttachMethodUp<MeasurementEditSettingsViewModel, bool>((Expression<Func<bool>>)(() => this.viewModel.IsMeasurementScopeOptionVisible), (Action<bool>)(_ => this.UpdateMeasurementScopeVisibility())));
      return measurementScope;
    }

    /// <summary>
    /// Applies IsMeasurementScopeOptionVisible to the box and each child. When a child is hidden,
    /// NoShowAll is set so that a later ShowAll from a parent cannot bring it back, and the child's
    /// own ShowAll then does nothing. When it is shown, NoShowAll is cleared and ShowAll reveals
    /// its descendants.
    /// </summary>
    private void UpdateMeasurementScopeVisibility()
    {
      bool mesurementScopeSelectionVisible = this.viewModel.IsMeasurementScopeOptionVisible;
      this.measurementScopeSelection.Visible = mesurementScopeSelectionVisible;
      foreach (Widget child in this.measurementScopeSelection.Children)
      {
        child.Visible = mesurementScopeSelectionVisible;
        child.NoShowAll = !mesurementScopeSelectionVisible;
        child.ShowAll();
      }
    }

    /// <summary>
    /// Builds the 80/20% and 90/10% threshold buttons. Each button calls its view-model setter and
    /// shows its indicator from IsThresholdTwenty or IsThresholdTen. The whole box follows
    /// ThresholdApplicable.
    /// </summary>
    private Box CreateThresholdLevelControl()
    {
      Box thresholdLevelControl = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements._thresholdlabel1.Text");
      thresholdLevelControl.Add((Widget)label);
      ButtonPanel<MeasurementEditSettingsViewModel> buttonRowWithIndicator = new ButtonPanel<MeasurementEditSettingsViewModel>(this.viewModel)
      {
        HeightRequest = 22
      };
      this.disposables.Add((IDisposable)buttonRowWithIndicator);
      Button twentyButton = buttonRowWithIndicator.CreateButton(this.viewModel.SetThresholdToTwenty, (Expression<Func<MeasurementEditSettingsViewModel, bool>>)(vm => vm.IsThresholdTwenty), "80/20%", -1, true, false, -1, -1, false, false);
      this.disposables.Add((IDisposable)twentyButton);
      Button tenButton = buttonRowWithIndicator.CreateButton(this.viewModel.SetThresholdToTen, (Expression<Func<MeasurementEditSettingsViewModel, bool>>)(vm => vm.IsThresholdTen), "90/10%", -1, false, true, -1, -1, false, false);
      this.disposables.Add((IDisposable)tenButton);
      thresholdLevelControl.Add((Widget)buttonRowWithIndicator);
      // The lambda captures the local box, so it toggles only this row, through the
      // HideAndDisableShowAll and ShowAndEnableShowAll extensions.
      System.IDisposable aDisposable = this.viewModel.AttachMethodUp<MeasurementEditSettingsViewModel, bool>((Expression<Func<bool>>)(() => this.viewModel.ThresholdApplicable), (Action<bool>)(val =>
      {
        if (!val)
          thresholdLevelControl.HideAndDisableShowAll();
        else
          thresholdLevelControl.ShowAndEnableShowAll();
      }));
      this.disposables.Add(aDisposable);
      return thresholdLevelControl;
    }

    private Widget CreateAmplitudeStrategyView()
    {
      // The nested view has its own view model, taken from AmplitudeStrategyViewModel, and is
      // disposed together with this view.
      var w = new MeasurementAmplitudeStrategyView(this.viewModel.AmplitudeStrategyViewModel);
      this.disposables.Add(w);
      return w;
    }

    private Box CreatePhaseRangeSelection()
    {
      Box phaseRangeSelection = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements.PhaseRangeLabel");
      phaseRangeSelection.Add((Widget)label);
      // This local shares its name with the field but is a separate variable, so the scope
      // visibility logic never touches the phase range row.
      MultiStateListRow<MeasurementEditSettingsViewModel> measurementScopeSelection = new MultiStateListRow<MeasurementEditSettingsViewModel>(this.viewModel, (Expression<Func<MeasurementEditSettingsViewModel, string>>)(vm => vm.SelectedPhaseRange), (Expression<Func<MeasurementEditSettingsViewModel, ObservableCollection<string>>>)(vm => vm.PhaseChoices), null, null, MultiStateListOrientation.Horizontal, null, true, 4, -1, 20, true, true, 0)
      {
        Halign = Align.Fill,
        Hexpand = true
      };
      this.disposables.Add((IDisposable)measurementScopeSelection);
      phaseRangeSelection.Add((Widget)measurementScopeSelection);
      return phaseRangeSelection;
    }

    /// <summary>
    /// Packs the threshold source buttons and the hysteresis editor without expand, fill or
    /// padding. It hides both together whenever SignalThresholdApplicable is false.
    /// </summary>
    private Box CreateSignalThresholdSelection()
    {
      Box signalThreshold = new Box(Orientation.Vertical, 0);
      Box automaticThresholdLevelControl = this.CreateThresholdSourceControl();
      signalThreshold.PackStart((Widget)automaticThresholdLevelControl, false, false, 0U);
      Box customThresholdLevelControl = this.CreateHysteresisSelection();
      signalThreshold.PackStart((Widget)customThresholdLevelControl, false, false, 0U);
      System.IDisposable aDisposable = this.viewModel.AttachMethodUp<MeasurementEditSettingsViewModel, bool>((Expression<Func<bool>>)(() => this.viewModel.SignalThresholdApplicable), (Action<bool>)(val =>
      {
        if (!val)
          signalThreshold.HideAndDisableShowAll();
        else
          signalThreshold.ShowAndEnableShowAll();
      }));
      this.disposables.Add(aDisposable);
      return signalThreshold;
    }

    /// <summary>
    /// Two-button choice between an automatic threshold and one taken from the channel rulers.
    /// UseRulerThreshold also triggers a recheck of the measurement window row's visibility.
    /// </summary>
    private Box CreateThresholdSourceControl()
    {
      Box customThresholdLevelControl = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements._thresholdlabel2.Text");
      customThresholdLevelControl.Add((Widget)label);
      ButtonPanel<MeasurementEditSettingsViewModel> buttonRowWithIndicator = new ButtonPanel<MeasurementEditSettingsViewModel>(this.viewModel)
      {
        HeightRequest = 22
      };
      this.disposables.Add((IDisposable)buttonRowWithIndicator);
      Button automaticButton = buttonRowWithIndicator.CreateButton(this.viewModel.SetAutomaticThreshold, (Expression<Func<MeasurementEditSettingsViewModel, bool>>)(vm => vm.UseAutomaticThreshold), "Measurements._automaticRadioButton.Text", -1, true, false, -1, -1, false, true);
      this.disposables.Add((IDisposable)automaticButton);
      Button customButton = buttonRowWithIndicator.CreateButton(this.viewModel.SetRulerThreshold, (Expression<Func<MeasurementEditSettingsViewModel, bool>>)(vm => vm.UseRulerThreshold), "Measurements._useChannelRulersRadioButton.Text", -1, false, true, -1, -1, false, true);
      this.disposables.Add((IDisposable)customButton);
      customThresholdLevelControl.Add((Widget)buttonRowWithIndicator);
      return customThresholdLevelControl;
    }

    private Box CreateHysteresisSelection()
    {
      Box hysteresisSelection = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements._hysteresisLabel.Text");
      hysteresisSelection.Add((Widget)label);
      // The entry edits HysteresisPercent within the bounds given by HysteresisRange.
      this.hysteresisEntry = new CalculatorEntry<MeasurementEditSettingsViewModel>(this.viewModel, (Expression<Func<MeasurementEditSettingsViewModel, EngineeringNumber>>)(vm => vm.HysteresisPercent), (Expression<Func<MeasurementEditSettingsViewModel, Velbebex.Common.Types.Ranges.Range<EngineeringNumber>>>)(vm => vm.HysteresisRange), PositionType.Bottom, 3);
      this.disposables.Add((IDisposable)this.hysteresisEntry);
      // The entry is wrapped in an EventBox so that a mouse button release anywhere over it can be
      // caught and used to open the popup.
      EventBox eventBox = new EventBox();
      this.disposables.Add((IDisposable)eventBox);
      eventBox.Add((Widget)this.hysteresisEntry);
      eventBox.ButtonReleaseEvent += new ButtonReleaseEventHandler(this.MeasurementHysteresisEntrySelectorOnButtonReleaseEvent);
      // The handler is removed when the view is disposed. A new delegate built from the same
      // method and target compares equal, so the -= finds the original subscription.
      this.disposables.Add(System.Reactive.Disposables.Disposable.Create((Action)(() => eventBox.ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.MeasurementHysteresisEntrySelectorOnButtonReleaseEvent))));
      // Places decrease and increase buttons around the wrapped entry, calling DecreaseHysteresis
      // and IncreaseHysteresis on the view model.
      PlusMinusGroup measurementHysteresisGroup = new PlusMinusGroup((Widget)eventBox, this.viewModel.DecreaseHysteresis, this.viewModel.IncreaseHysteresis, 20, 11, false, true)
      {
        Halign = Align.Start,
        HeightRequest = 22,
        WidthRequest = 180
      };
      this.disposables.Add((IDisposable)measurementHysteresisGroup);
      hysteresisSelection.Add((Widget)measurementHysteresisGroup);
      return hysteresisSelection;
    }

    /// <summary>
    /// Both the label and the control start with NoShowAll, so the view's initial ShowAll leaves
    /// them hidden. Visibility is rechecked whenever SelectedScope, UseRulerThreshold or
    /// IsMeasurementWindowOptionVisible changes. The update method itself reads only
    /// IsMeasurementWindowOptionVisible.
    /// </summary>
    private Box CreateMeasurementWindowSelection()
    {
      Box vbox = new Box(Orientation.Vertical, 0);
      Label label = this.CreateLabel("Measurements.RulerView");
      label.NoShowAll = true;
      vbox.Add((Widget)label);
      SynchronizedChoiceWrappingMultiStateControl wrappingMultiStateControl = new SynchronizedChoiceWrappingMultiStateControl(87, 22, this.viewModel.ChannelColumns, (ISynchronizedCollection<SynchronizedChoiceItemViewModelBase>)this.viewModel.MeasurementWindows)
      {
        NoShowAll = true
      };
      this.disposables.Add((IDisposable)wrappingMultiStateControl);
      vbox.Add((Widget)wrappingMultiStateControl);
      this.disposables.Add(Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions.AttachMethodUp<string>((Widget)this, (ViewModelBase)this.viewModel, (Expression<Func<object>>)(() => this.viewModel.SelectedScope), (Action<string>)(_ => this.UpdateMeasurementWindowVisibility())));
      this.disposables.Add(Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions.AttachMethodUp<bool>((Widget)this, (ViewModelBase)this.viewModel, (Expression<Func<object>>)(() => (object)this.viewModel.UseRulerThreshold), (Action<bool>)(_ => this.UpdateMeasurementWindowVisibility())));
      System.IDisposable aDisposable = this.viewModel.AttachMethodUp<MeasurementEditSettingsViewModel, bool>((Expression<Func<bool>>)(() => this.viewModel.IsMeasurementWindowOptionVisible), (Action<bool>)(_ => this.UpdateMeasurementWindowVisibility()));
      this.disposables.Add(aDisposable);
      return vbox;
    }

    private void MeasurementHysteresisEntrySelectorOnButtonReleaseEvent(
      object sender,
      ButtonReleaseEventArgs args)
    {
      // Only button 1 opens the popup; releases of any other mouse button are ignored.
      if ((int)args.Event.Button != 1)
        return;
      this.hysteresisEntry.ShowPopup();
    }

    /// <summary>
    /// Follows the same pattern as UpdateMeasurementScopeVisibility: the container and each child
    /// are shown or hidden, NoShowAll is set to match, and ShowAll then reveals the descendants
    /// only when the row is visible.
    /// </summary>
    private void UpdateMeasurementWindowVisibility()
    {
      bool visible = this.viewModel.IsMeasurementWindowOptionVisible;
      this.measurementWindowSelection.Visible = visible;
      foreach (Widget child in this.measurementWindowSelection.Children)
      {
        child.Visible = visible;
        child.NoShowAll = !visible;
        child.ShowAll();
      }
    }

    /// <summary>
    /// Creates a left-aligned label with 15 units of margin above and 5 below, themed by
    /// labelCssProvider. With a null resourceId the label gets no localised text. Otherwise the
    /// localisation binding is held in disposables.
    /// </summary>
    private Label CreateLabel(string resourceId = null)
    {
      Label label = new Label()
      {
        Halign = Align.Start,
        MarginTop = 15,
        MarginBottom = 5
      };
      if (resourceId != null)
        this.disposables.Add(label.Localize(resourceId, false));
      this.labelCssProvider.ThemeWidget((Widget)label);
      return label;
    }

    protected override void Dispose(bool disposing)
    {
      // Owned widgets and subscriptions are released only on an explicit dispose, before the base
      // class disposes itself.
      if (disposing)
        this.disposables.Dispose();
      base.Dispose(disposing);
    }
  }
}
