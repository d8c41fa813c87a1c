/*
 * Abstract base grid for one logging-limit row: a toggle button in column 0 and a calculator entry
 * framed by minus and plus buttons across columns 1 and 2. Subclasses supply the toggle's
 * localization key and the number of decimal places shown. The constructor runs SetupUI,
 * SetupToggleButton, SetupCalculatorEntry and then SetupBindings, which uses the toggle button
 * created earlier. ToggleResourceId is read during base construction, before the subclass
 * constructor body runs, so overrides must not depend on subclass fields.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Measurements;
using System;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Measurements
{
  public abstract class MeasurementLoggingLimitViewBase<T, TNumeric> : Gtk.Grid where T : MeasurementLoggingLimitViewModelBase<TNumeric> where TNumeric : struct, IComparable<TNumeric>
  {
    private readonly T _viewModel;
    private FixedButton _toggleButton;

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    protected MeasurementLoggingLimitViewBase(T viewModel)
    {
      _viewModel = viewModel;

      SetupUI();
      SetupToggleButton();
      SetupCalculatorEntry();
      SetupBindings();
    }

    private void SetupUI()
    {
      MarginBottom = 5;
      Vexpand = false;
      Hexpand = true;
      Halign = Gtk.Align.Fill;
      ColumnSpacing = 6;

      var themedCssProvider = new ThemedCssProvider().DisposeWith(_disposables);
    }

    private void SetupToggleButton()
    {
      _toggleButton = new FixedButton(true, true)
        {
          HeightRequest = 22,
          WidthRequest = 59,
          Valign = Gtk.Align.Center,
          Halign = Gtk.Align.Fill,
        };

      // The behaviour ties the button's toggled look to the view model's IsEnabled, and its
      // lifetime is tracked with the view.
      _ = new ToggleButtonBehaviour<T>(_toggleButton, _viewModel, () => _viewModel.IsEnabled).DisposeWith(_disposables);

      _toggleButton.DisposeWith(_disposables);

      Attach(_toggleButton, 0, 0, 1, 1);
    }

    private void SetupCalculatorEntry()
    {
      // The localized placeholder is passed to both number formats, which use it when there is no
      // value to show.
      var noEntryString = LocalizerExtensions
        .GetString(VelbebexIoC.Default.Resolve<Localizer>(), "CommonTerms.--.--");

      // Decimal places are read through a lambda, so the format asks for them each time instead of
      // capturing a fixed value.
      var numberFormat = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => CalculatorDecimalPlaces, noEntryString);
      // Significant figures are fixed at 6 for this row regardless of the subclass.
      var significantFigures = NumberFormatSignificantFigures.CreateSignificantFigures(() => 6, noEntryString);

      var calculatorEntry = new CalculatorEntry<T>(
        _viewModel,
        vm => vm.Limit,
        vm => vm.Range,
        numberFormat,
        significantFigures);

      void Box_ButtonReleaseEvent(object sender, Gtk.ButtonReleaseEventArgs args)
      {
        // Only a release of button 1 opens the calculator popup; every other mouse button is
        // ignored.
        if (args.Event.Button != 1)
        {
          return;
        }

        calculatorEntry.ShowPopup();
      }

      // The EventBox wraps the entry so the grid can receive button-release events on it.
      var box = new Gtk.EventBox { Child = calculatorEntry, HeightRequest = 22 };
      box.ButtonReleaseEvent += Box_ButtonReleaseEvent;

      // Detaches the local handler when the view is disposed, since the box itself is not
      // registered for disposal.
      _ = Disposable.Create(() => box.ButtonReleaseEvent -= Box_ButtonReleaseEvent).DisposeWith(_disposables);

      var plusMinusGroup =
        new PlusMinusGroup(box, _viewModel.DecreaseLimitCommand, _viewModel.IncreaseLimitCommand, 20, 11, false, true)
        {
          Halign = Gtk.Align.Fill,
          Hexpand = true,
          Valign = Gtk.Align.End,
          HeightRequest = 22,
        };

      _ = calculatorEntry.DisposeWith(_disposables);
      _ = plusMinusGroup.DisposeWith(_disposables);

      // Spans columns 1 and 2 beside the toggle button in column 0.
      Attach(plusMinusGroup, 1, 0, 2, 1);
    }

    private void SetupBindings()
    {
      _ = _toggleButton.Localize(ToggleResourceId).DisposeWith(_disposables);

      _ = _toggleButton.AttachObserver(_viewModel.ToggleCommand).DisposeWith(_disposables);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables?.Dispose();
      }

      base.Dispose(disposing);
    }

    // Localization token for the toggle button text
    protected abstract string ToggleResourceId { get; }

    // Provides the number of decimal places that the calculator entry will display
    protected abstract int CalculatorDecimalPlaces { get; }
  }
}
