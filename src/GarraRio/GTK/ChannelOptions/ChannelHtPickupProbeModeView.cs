/*
 * Builds a two-row grid for one channel's probe mode: a localized caption above a horizontal
 * multi-state row tied to the view model's ProbeMode and ProbeModeChoices. The constructor creates
 * the widgets, then the bindings, then calls Invalidate on the view model. Whether the grid is
 * shown follows the view model's IsAvailable value and is not left to a parent's show-all. Every
 * widget, style provider and binding goes into one disposer that is released on Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Label = Gtk.Label;
using PosType = Gtk.PositionType;
using Align = Gtk.Align;

namespace GarraRio.GTK.ChannelOptions
{
  /// <summary>
  ///   Lower channel options drawer item for configuring a channel probe mode.
  /// </summary>
  // ReSharper disable once UnusedType.Global
  public class ChannelHtPickupProbeModeView : Grid
  {
    #region Constructors

    /// <summary>
    /// The order matters: SetupBindings localizes _optionLabel, which SetupComponents creates, and
    /// Invalidate runs last, once the IsAvailable binding already exists.
    /// </summary>
    public ChannelHtPickupProbeModeView(ChannelHtPickupProbeModeViewModel vm)
    {
      _viewModel = vm;
      SetupComponents();
      SetupBindings();

      _viewModel.Invalidate();
    }

    #endregion Constructors

    #region Members

    private readonly ChannelHtPickupProbeModeViewModel _viewModel;
    private Label _optionLabel;
    private MultiStateListRow<ChannelHtPickupProbeModeViewModel> _probeModeRow;
    /// <summary>
    /// Holds the probe-mode row, the CSS provider and both bindings, so a single Dispose call
    /// releases them together.
    /// </summary>
    private readonly CompositeDisposable _visualDisposer = [];

    #endregion Members

    #region Methods

    private void SetupComponents()
    {
      Hexpand = true;
      Vexpand = false;
      Halign = Align.Fill;
      Valign = Align.Start;
      MarginBottom = 15;

      _optionLabel = new Label
      {
        Halign = Align.Start,
        Hexpand = true,
        Valign = Align.End,
        HeightRequest = 15
      };

      // With NoShowAll set, a show-all from a parent container skips this grid, so SetVisibility
      // decides when it appears.
      NoShowAll = true;

      // Probe Mode row
      _probeModeRow = new MultiStateListRow<ChannelHtPickupProbeModeViewModel>(_viewModel, vm => vm.ProbeMode, vm => vm.ProbeModeChoices,
      "Probes.DeviceProbeMode{0}Text", null, MultiStateListOrientation.Horizontal, null, true, 3)
      {
        Halign = Align.Fill,
        Hexpand = true,
        Valign = Align.Start,
        RowHeight = 22,
        MarginTop = 5
      };
      _visualDisposer.Add(_probeModeRow);

      Attach(_optionLabel, 0, 0, 1, 1);
      Attach(_probeModeRow, 0, 1, 1, 1);

      // The label is shown directly because a show-all from outside no longer reaches it through
      // this grid.
      _optionLabel.ShowAll();

      SetupTheme();
    }

    private void SetupTheme()
    {
      var cssProvider = new ThemedCssProvider();
      _visualDisposer.Add(cssProvider);

      cssProvider.ThemeWidget(_optionLabel, "velbebex_medium_font_size");
    }

    private void SetupBindings()
    {
      _visualDisposer.Add(
        _optionLabel.Localize("Probes.DeviceProbeFeatureId1Text")
      );

      // Ties IsAvailable to SetVisibility, and the returned subscription is kept so Dispose can
      // detach it.
      _visualDisposer.Add(
        _viewModel.AttachMethodUp(
          () => _viewModel.IsAvailable,
          SetVisibility
          )
        );
    }

    private void SetVisibility(bool available)
    {
      if (available)
      {
        Show();
      }
      else
      {
        Hide();
      }
    }

    #endregion Methods

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
      // Only a disposing call releases the managed disposer; the base GTK dispose runs either way.
      if (disposing) _visualDisposer.Dispose();

      base.Dispose(disposing);
    }

    #endregion IDisposable
  }
}
