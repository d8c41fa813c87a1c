/*
 * Builds a two-row grid with a localized, themed "Logging" label and a context help button on top,
 * and a full-width Off/On button pair below. The pair is bound to the view model's disable and
 * enable commands and to its IsDisabled and IsEnabled flags. The label, its localization binding,
 * the CSS provider, the help button and the button panel all go into one CompositeDisposable,
 * which Dispose(true) releases before the base grid is disposed.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Measurements
{
  public class MeasurementLoggingEnabledView : Gtk.Grid
  {
    private readonly MeasurementLoggingEnabledViewModel _viewModel;
    /// <summary>
    /// Owns every subscription and widget registered with DisposeWith in this view, so one Dispose
    /// call tears them all down together.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public MeasurementLoggingEnabledView(
      MeasurementLoggingEnabledViewModel viewModel)
    {
      _viewModel = viewModel;

      SetupUI();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables?.Dispose();
      }

      base.Dispose(disposing);
    }

    private Gtk.Label SetupLoggingLabel(ThemedCssProviderBase themedCssProvider)
    {
      var loggingLabel = new Gtk.Label { Halign = Gtk.Align.Start };
      // The localization subscription is tracked separately from the label, so it is released
      // along with the view.
      loggingLabel.Localize(() => loggingLabel.Text, "CommonTerms.Logging").DisposeWith(_disposables);

      themedCssProvider.ThemeWidget(loggingLabel);

      loggingLabel.DisposeWith(_disposables);

      return loggingLabel;
    }

    private void SetupUI()
    {
      MarginBottom = 15;
      Vexpand = false;
      Hexpand = true;
      Halign = Gtk.Align.Fill;
      ColumnHomogeneous = false;

      var themedCssProvider = new ThemedCssProvider();

      var loggingLabel = SetupLoggingLabel(themedCssProvider);

      // The provider is registered for disposal only after it has themed the label, so it stays
      // alive for as long as the view does.
      themedCssProvider.DisposeWith(_disposables);

      var helpButton = new ContextHelpButton(
        "ContextHelp.MeasurementLogging",
        "IconsImages.General_InfoButton_alpha_40x40",
        _viewModel.HelpHyperlink)
        .DisposeWith(_disposables);

      helpButton.Halign = Gtk.Align.Start;
      helpButton.Hexpand = true;
      helpButton.Valign = Gtk.Align.Center;
      helpButton.MarginLeft = 8;

      var toggleButton = new ButtonPanel<MeasurementLoggingEnabledViewModel>(_viewModel)
        {
          Halign = Gtk.Align.Fill,
          Hexpand = true,
          Valign = Gtk.Align.Center,
          HeightRequest = 22,
          MarginTop = 5,
          ColumnHomogeneous = true,
        }
        .DisposeWith(_disposables);

      // The Off button is created first, which places it before the On button in the homogeneous
      // panel; the returned button is only needed to set its height.
      _ = toggleButton
        .CreateButton(_viewModel.DisableCommand, vm => vm.IsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true)
        .HeightRequest = 22;

      _ = toggleButton
        .CreateButton(_viewModel.EnableCommand, vm => vm.IsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true)
        .HeightRequest = 22;

      // Row 0 holds the label in column 0 and the help button in column 1; row 1 has the toggle
      // panel spanning both columns.
      Attach(loggingLabel, 0, 0, 1, 1);
      Attach(helpButton, 1, 0, 1, 1);
      Attach(toggleButton, 0, 1, 2, 1);
    }
  }
}
