/*
 * Shows a channel's invert setting as a caption above a panel with two equal-width buttons, Off
 * and On. Each button is built from a view model member and paired with the IsNotInverted or
 * IsInverted flag. Setup builds the widgets, styles the caption, localizes it and then calls
 * Invalidate on the view model. The button panel, CSS provider and localization binding all go
 * into one disposer that is released on Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Align = Gtk.Align;
using Label = Gtk.Label;

namespace GarraRio.GTK.ChannelOptions
{
  /// <summary>
  ///   Lower-Left toolbar item for configuring a channels invert setting.
  /// </summary>
  // ReSharper disable once UnusedType.Global
  public class ChannelInvertOptionView : Grid
  {
    #region Constructors

    public ChannelInvertOptionView(ChannelInvertOptionViewModel vm)
    {
      _viewModel = vm;

      SetupComponents();
      SetupBindings();

      // Invalidate is called only after the widgets and the localization binding exist.
      _viewModel.Invalidate();
    }

    #endregion Constructors

    #region Members

    private readonly ChannelInvertOptionViewModel _viewModel;
    private Label _optionLabel;
    private ButtonPanel<ChannelInvertOptionViewModel> _invertGroup;
    private readonly CompositeDisposable _disposer = [];

    #endregion Members

    #region Methods

    private void SetupComponents()
    {
      Hexpand = true;
      Halign = Align.Fill;

      _optionLabel = new Label
      {
        Halign = Align.Start,
        Hexpand = true,
        Valign = Align.End,
        HeightRequest = 15
      };

      // ColumnHomogeneous gives both buttons the same width whatever their label lengths.
      _invertGroup = new ButtonPanel<ChannelInvertOptionViewModel>(_viewModel) {
        Halign = Align.Fill,
        Hexpand = true,
        Valign = Align.Start,
        HeightRequest = 22,
        MarginTop = 5,
        ColumnHomogeneous = true
      };

      _disposer.Add(_invertGroup);
      // The height of each returned button is forced to 22 to match the panel's own HeightRequest.
      _invertGroup.CreateButton(_viewModel.Off, vm => vm.IsNotInverted, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;
      _invertGroup.CreateButton(_viewModel.On, vm => vm.IsInverted, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;
      
      Attach(_optionLabel, 0, 0, 1, 1);
      Attach(_invertGroup, 0, 1, 1, 1);
      
      SetupTheme();
    }

    private void SetupTheme()
    {
      var cssProvider = new ThemedCssProvider();
      _disposer.Add(cssProvider);

      cssProvider.ThemeWidget(_optionLabel, "velbebex_medium_font_size");
    }

    private void SetupBindings()
    {
      // The caption text comes from this localization key, and the returned binding is kept so
      // Dispose can release it.
      _disposer.Add(
        _optionLabel.Localize("Toolbars.ChannelInvertOptionLabel")
        );
    }

    #endregion Methods

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
      // Only a disposing call releases the disposer; the base GTK dispose runs in both cases.
      if (disposing) _disposer.Dispose();

      base.Dispose(disposing);
    }

    #endregion IDisposable
  }
}
