/*
 * Shows one measurement type that can be added, as a coloured image-and-label button whose label
 * and icon resource ids are built from the view model's Name. When IsBeta is set, the button sits
 * over a beta banner. The button is attached to AddMeasurementCommand, and all children and
 * subscriptions are held in one CompositeDisposable released on disposal.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.OptionPanelButton;

namespace GarraRioViews
{
  /// <summary>
  /// Visibility bound to MeasurementAddViewModel.Available.
  /// </summary>
  internal sealed class MeasurementAddTile : Grid
  {
    private readonly MeasurementAddViewModel viewModel;
    private Button button;
    /// <summary>
    /// For a Name of "Frequency", these give "IconsImages.Measurements_Frequency_alpha_216x136" and
    /// "Measurements.Frequency".
    /// </summary>
    private static string GetIconResourceId(MeasurementAddViewModel viewModel)
    {
      return $"IconsImages.Measurements_{viewModel.Name}_alpha_216x136";
    }
    private static string GetLabelResourceId(MeasurementAddViewModel viewModel)
    {
      return $"Measurements.{viewModel.Name}";
    }
    private readonly CompositeDisposable disposables = new ();

    public MeasurementAddTile(MeasurementAddViewModel viewModel)
    {
      this.viewModel = viewModel;
      // The layout must come first because AttachBindings uses the button. Invalidate runs last,
      // after the Available subscription exists.
      this.CreateLayout();
      this.AttachBindings();
      this.viewModel.Invalidate();
    }
    private void CreateLayout()
    {
      this.button = new ColouredImageLabelButton(
        GetLabelResourceId(this.viewModel),
        GetIconResourceId(this.viewModel),
        PositionType.Bottom,
        false, 54, 34, Align.Center, Align.Center, null);
      this.disposables.Add(this.button);
      // The banner is attached to cell 0,0 before the button, and the button is then attached to
      // the same cell, so the two overlap.
      if (this.viewModel.IsBeta)
      {
        var aBetaBanner = new BetaBannerControl(54, 34);
        this.disposables.Add(aBetaBanner);
        this.Attach(aBetaBanner, 0, 0, 1, 1);
      }
      this.Attach(this.button, 0, 0, 1, 1);
    }
    private void AttachBindings()
    {
      this.disposables.Add(this.button.AttachObserver(this.viewModel.AddMeasurementCommand));
      // SetVisible sets only this tile's Visible property and does not change its children.
      this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Available, new System.Action<bool>(this.SetVisible)));
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.disposables.Dispose();
      base.Dispose(disposing);
    }
    private void SetVisible(bool isVisible)
    {
      this.Visible = isVisible;
    }
  }
}
