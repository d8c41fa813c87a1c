/*
 * Builds the time-rulers panel: a heading, an Off/On button pair bound to IsOff and IsOn, and a
 * hidden group with a choice row selecting CurrentView from Views. The group is shown only when
 * rulers are on and there is more than one view to choose from. Visibility is computed at the end
 * of the constructor, and again whenever IsOn changes or the Views collection raises
 * CollectionChanged. The panels, localisations, theme provider and both subscriptions all share
 * one CompositeDisposable.
 */
using System;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Gtk;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display
{
  public class SerialDecodingTimeRulersView : Grid
  {
    private readonly SerialDecodingTimeRulersViewModel _viewModel;
    private readonly CompositeDisposable               _disposable = new CompositeDisposable();
    private          Label                             _betweenLabel;
    private          Label                             _viewLabel;
    private          ButtonPanel<SerialDecodingTimeRulersViewModel> _onOffButtonsGroup;
    private          MultiStateListRow<SerialDecodingTimeRulersViewModel> _rulersListView;
    private          Grid                              _viewGroup;

    public SerialDecodingTimeRulersView(SerialDecodingTimeRulersViewModel vm)
    {
      _viewModel = vm;

      BuildView();
      RegisterLocalisations();

      // Sets the initial state from IsOn, since BuildView creates the view group with Visible
      // false.
      SetVisibility(_viewModel.IsOn);
    }

    private void BuildView()
    {
      ColumnHomogeneous = true;

      _betweenLabel = new Label
                      {
                        Halign = Align.Start,
                      };

      // The button panel has homogeneous columns, so the Off and On buttons get equal widths.
      _onOffButtonsGroup = new ButtonPanel<SerialDecodingTimeRulersViewModel>(_viewModel)
                           {
                             Halign  = Align.Fill,
                             Hexpand = true,
                             Valign  = Align.Start,
                             HeightRequest = 22,
                             MarginTop     = 5,
                             ColumnHomogeneous = true,
                           };
      _disposable.Add(_onOffButtonsGroup);

      // The Off button runs SetOff and is marked active by IsOff. The On button below mirrors it
      // with SetOn and IsOn and swaps the two boolean flags.
      var offButton = _onOffButtonsGroup.CreateButton(_viewModel.SetOff, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
      offButton.HeightRequest = 22;

      var onButton = _onOffButtonsGroup.CreateButton(_viewModel.SetOn, vm => vm.IsOn, "CommonTerms.On", -1, false, true, -1, -1, false, true);
      onButton.HeightRequest = 22;

      // NoShowAll stops a parent ShowAll from making the group visible, so only SetVisibility
      // controls it.
      _viewGroup = new Grid
                   {
                     MarginTop = 15,
                     Visible   = false,
                     NoShowAll = true,
                   };

      _viewLabel = new Label
                   {
                     Halign    = Align.Start,
                     Visible   = true,
                   };

      // The choice row shows Views as its options and CurrentView as the selected one. It is
      // placed under the view label inside the hidden group.
      _rulersListView = new MultiStateListRow<SerialDecodingTimeRulersViewModel>(_viewModel,
                                                                                 vm => vm.CurrentView,
                                                                                 vm => vm.Views,
                                                                                 null,
                                                                                 null,
                                                                                 MultiStateListOrientation.Horizontal,
                                                                                 null,
                                                                                 true,
                                                                                 6,
                                                                                 -1,
                                                                                 -1,
                                                                                 true,
                                                                                 true,
                                                                                 0)
                        {
                          Halign    = Align.Fill,
                          Hexpand   = true,
                          Valign    = Align.Start,
                          RowHeight = 22,
                          MarginTop = 5,
                        };
      _disposable.Add(_rulersListView);

      _viewGroup.Attach(_viewLabel, 0, 0, 1, 1);
      _viewGroup.Attach(_rulersListView, 0, 1, 1, 1);

      // The heading and the view group span three columns, while the button panel takes one.
      // Because this grid's columns are homogeneous, the buttons fill a third of the width.
      Attach(_betweenLabel, 0, 0, 3, 1);
      Attach(_onOffButtonsGroup, 0, 1, 1, 1);
      Attach(_viewGroup, 0, 2, 3, 1);

      SetTheme();
    }

    private void SetTheme()
    {
      // This provider is kept in _disposable rather than disposed at once, so it lives until the
      // view is disposed.
      var cssProvider = new ThemedCssProvider();
      _disposable.Add(cssProvider);
      cssProvider.ThemeWidget(_betweenLabel);
      cssProvider.ThemeWidget(_viewLabel);
    }

    private void RegisterLocalisations()
    {
      _disposable.Add(_betweenLabel.Localize("SerialDecoding.BetweenTimeRulers"));
      _disposable.Add(_viewLabel.Localize("SerialDecoding.RulerView"));

      _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsOn, SetVisibility));

      // Wraps CollectionChanged in an observable. Disposing the subscription removes the handler
      // from Views again.
      _disposable.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, object, NotifyCollectionChangedEventArgs>(h => _viewModel.Views.CollectionChanged += h,
                                                                                                                                 h => _viewModel.Views.CollectionChanged -= h)
                                .Subscribe(pattern => OnCollectionChanged(pattern.Sender, pattern.EventArgs)));
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs a)
    {
      // The change details are ignored, because only the current count of Views and IsOn decide
      // visibility.
      SetVisibility(_viewModel.IsOn);
    }

    private void SetVisibility(bool isOn)
    {
      // With IsOn true, one view keeps the group hidden and two views show it. With IsOn false it
      // stays hidden regardless of the count.
      _viewGroup.Visible = isOn && _viewModel.Views.Count > 1;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
