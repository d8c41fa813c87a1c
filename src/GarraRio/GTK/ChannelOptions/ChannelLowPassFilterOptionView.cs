/*
 * Builds a vertical panel for a channel's low-pass filter option: a title label, an Off/On button
 * pair and a threshold entry flanked by decrease/increase buttons, all driven by a
 * ChannelLowPassFilterOptionViewModel. The constructor creates the widgets first, then the
 * bindings, then the theming, and calls Invalidate on the view model only after all of them exist.
 * The threshold controls follow the view model's Enabled flag, and clicking the entry opens its
 * keypad only while that flag is set. Every button panel, entry, CSS provider and binding goes
 * into one CompositeDisposable that Dispose releases together.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Pango;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Converters;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions
{
  public class ChannelLowPassFilterOptionView : VBox
  {
    private readonly ChannelLowPassFilterOptionViewModel _viewModel;
    private Label _titleLabel;
    private PlusMinusGroup _thresholdUpDown;
    private CalculatorEntry<ChannelLowPassFilterOptionViewModel> _lowPassFilterThresholdCalculatorEntry;
    private EventBox _calcMainEventBox;

    /// <summary>
    /// Holds the bindings and the owned controls so that Dispose can release all of them with one
    /// call.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();

    public ChannelLowPassFilterOptionView(ChannelLowPassFilterOptionViewModel vm)
    {
      _viewModel = vm;

      // The binding and theming steps read _titleLabel, _thresholdUpDown and the calculator entry,
      // so this call has to run first or those fields are still null.
      SetupViewComponents();
      SetupBindings();
      SetupTheming();

      // Called last, once every binding below is attached to the view model.
      _viewModel.Invalidate();
    }

    private void SetupViewComponents()
    {
      _titleLabel = new Label
      {
        Halign = Align.Start,
        Hexpand = true
      };

      var buttonGroup = new ButtonPanel<ChannelLowPassFilterOptionViewModel>(_viewModel)
      {
        Halign = Align.Start,
        Hexpand = false,
        Valign = Align.Start
      };

      _disposables.Add(buttonGroup);

      var offButton = (Widget)buttonGroup.CreateButton(_viewModel.Off, vm => vm.Disabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
      offButton.HeightRequest = 22;
      offButton.WidthRequest = 64;

      var onButton = (Widget)buttonGroup.CreateButton(_viewModel.On, vm => vm.Enabled, "Toolbars.ChannelLowPassOptionEnabled", -1, false, true, -1, -1, false, true);
      onButton.HeightRequest = 22;
      onButton.WidthRequest = 64;

      // threshold calculator entry
      _lowPassFilterThresholdCalculatorEntry = new CalculatorEntry<ChannelLowPassFilterOptionViewModel>(
        _viewModel,
        vm => vm.Threshold,
        vm => vm.Range,
        PositionType.Bottom,
        3,
        false);

      _disposables.Add(_lowPassFilterThresholdCalculatorEntry);

      // The entry is wrapped in an EventBox so that button releases on it reach
      // ShowLowPassFilterThresholdKeypadOnButtonClick; Dispose detaches that handler again.
      _calcMainEventBox = new EventBox();
      _calcMainEventBox.Add(_lowPassFilterThresholdCalculatorEntry);
      _calcMainEventBox.ButtonReleaseEvent += ShowLowPassFilterThresholdKeypadOnButtonClick;

      // Wraps the entry's event box in a plus/minus group whose buttons use the view model's
      // Decrease and Increase.
      _thresholdUpDown = new PlusMinusGroup(
        _calcMainEventBox,
        _viewModel.Decrease,
        _viewModel.Increase,
        16,
        6,
        false,
        true)
      {
        Halign = Align.Fill,
        Hexpand = true,
        HeightRequest = 22
      };

      // Fixed at 128 pixels and aligned to the start, so the threshold group keeps that width
      // inside its share of the row.
      var thresholdUpDownEventBox = new EventBox
      {
        WidthRequest = 128,
        Halign = Align.Start,
      };
      thresholdUpDownEventBox.Add(_thresholdUpDown);

      var thresholdUpDownContainer = new HBox();
      thresholdUpDownContainer.PackStart(thresholdUpDownEventBox, true, true, 0);
      // The empty HBox takes part of the leftover row width, so the threshold group is not
      // stretched across the full row.
      thresholdUpDownContainer.PackStart(new HBox(), true, true, 0);

      // layout
      PackStart(_titleLabel, false, false, 0);
      PackStart(buttonGroup, false, false, 5);
      PackStart(thresholdUpDownContainer, false, false, 0);

      // styling
      var tcp = new ThemedCssProvider();
      _disposables.Add(tcp);
    }
    private void SetupBindings()
    {
      _disposables.Add(_titleLabel.Localize("Toolbars.ChannelLowPassOptionLabel", false));

      _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Enabled, OnEnabled));

      // oneway
      _disposables.Add(_thresholdUpDown.AttachPropertyUp(_viewModel, () => _thresholdUpDown.Sensitive, () => _viewModel.Enabled));

      // oneway
      _disposables.Add(this.AttachPropertyUp(_viewModel, () => Sensitive, () => _viewModel.IsAvailable));

      // oneway
      _disposables.Add(_lowPassFilterThresholdCalculatorEntry.Localize(() => _lowPassFilterThresholdCalculatorEntry.Text, _viewModel, new Expression<Func<object>>[] { () => _viewModel.Threshold }, GtkConverters.EngineeringNumberConverter));
    }

    private void SetupTheming()
    {
      // Defines a "disabled" variable with two mappings: one tied to GTK 3.18 that gives
      // "insensitive", and one with no version that gives "disabled".
      var mtheme = new VariableSubstitutionEngine();
      mtheme.Define("disabled", new List<VariableMapping>
      {
        new VariableMapping(new GtkVersion(3, 18), "insensitive"),
        new VariableMapping(null, "disabled")
      });

      var themedTitle = new ThemeCssProvider(Theme, mtheme);
      themedTitle.ThemeWidget(_titleLabel, new[] { "title_label_colour" }, false);
      _disposables.Add(themedTitle);
    }

    /// <summary>
    /// The {{...}} placeholders in this CSS are filled in by the theme provider before the style is
    /// applied.
    /// </summary>
    private static string Theme => @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}
";

    #region event handlers

    private void ShowLowPassFilterThresholdKeypadOnButtonClick(object o, ButtonReleaseEventArgs args)
    {
      // GDK numbers the primary mouse button 1, so only primary-button releases open the keypad,
      // and only while the filter is enabled.
      if (args.Event.Button == 1 &&
          _viewModel.Enabled)
      {
        _lowPassFilterThresholdCalculatorEntry.ShowPopup();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The handler is detached before the disposables are released, so no click can reach an
        // entry that has already been disposed.
        _calcMainEventBox.ButtonReleaseEvent -= ShowLowPassFilterThresholdKeypadOnButtonClick;
        _disposables.Dispose();
      }

      base.Dispose(disposing);
    }

    private void OnEnabled(bool value)
    {
      _thresholdUpDown.Sensitive = value;
    }

    #endregion
  }
}
