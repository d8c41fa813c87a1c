/*
 * Shows a localized units caption above a short text entry and keeps the entry text and the view
 * model's CurrentUnit in two-way sync. Text inserted into or deleted from the entry's buffer is
 * pushed to the view model, and changes of CurrentUnit are written back into the buffer. Both
 * directions compare before writing, so a value that is already equal is not set again. A CSS
 * provider gives the entry an enabled or disabled border class, switched whenever the widget's
 * state changes.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Rulers.Phase.Custom;

public class PhaseRulersUnitsOptionView : VBox
{
    /// <summary>
    /// These class names must match the selectors in _entryCss_; OnStateChanged swaps between them.
    /// </summary>
    private const string EnabledSelector = "enabled";
    private const string DisabledSelector = "disabled";

    private readonly PhaseRulersUnitOptionViewModel _viewModel;
    private readonly CompositeDisposable _subscriptionDisposables;
    private readonly CompositeDisposable _allocatedObjectsDisposable;
    private Label _caption;
    private NoClickThroughEntry _entry;
    private GarraRioViews.ThemeCssProvider _entryCssProvider;

    #region Css

    /// <summary>
    /// The enabled and disabled rules differ only in the border colour placeholder.
    /// </summary>
    private string _entryCss_ = @"
          .enabled {
          border-color: {{UpDownGroupEnabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 1
        }

          .disabled {
          border-color: {{UpDownGroupDisabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 1
        }
      ";

    #endregion

    public PhaseRulersUnitsOptionView(PhaseRulersUnitOptionViewModel viewModel)
    {
        _viewModel = viewModel;
        _subscriptionDisposables = new CompositeDisposable();
        _allocatedObjectsDisposable = new CompositeDisposable();
        Initialize();
        _viewModel.Invalidate();
    }

    private void Initialize()
    {
        // The order matters: BindMethodDown and InitializeCss use _caption and _entry, so
        // InitializeUI must create them first.
        InitializeGrid();
        InitializeUI();
        BindMethodDown();
        InitializeCss();
    }

    private void OnEntryTextChanged()
    {
        // Called after every buffer insert or delete; e.g. typing "g" after "de" makes the buffer
        // "deg" and sets CurrentUnit to "deg". Replacing the whole text raises a delete and then
        // an insert, so CurrentUnit can briefly hold the emptied text.
        if (_viewModel.CurrentUnit != _entry.Buffer.Text)
        {
            _viewModel.CurrentUnit = _entry.Buffer.Text;
        }
    }

    private void OnMethodDown_CurrentUnit(string currentUnit)
    {
        // Skips the write when the buffer already shows the unit, so the buffer events it would
        // raise are not fired for no change.
        if (_entry.Buffer.Text != currentUnit)
        {
            _entry.Buffer.Text = currentUnit;
        }
    }

    private void InitializeUI()
    {
        var vbox = new VBox();
        _allocatedObjectsDisposable.Add(vbox);

        vbox.MarginLeft = 10;
        vbox.Hexpand = false;

        _caption = new Label
        {
            HeightRequest = 15,
            Halign = Align.Start,
            MarginTop = 10
        };
        _allocatedObjectsDisposable.Add(_caption);
        vbox.Add(_caption);

        _entry = new NoClickThroughEntry
        {
            Halign = Align.Start,
            WidthChars = 4,
            WidthRequest = (int)(190 * GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.DoubleWidthScaling),
            MaxLength = 4,
            HeightRequest = 22,
            MarginTop = 5,
            Text = string.Empty,
            Alignment = 0.5f
        };
        _allocatedObjectsDisposable.Add(_entry);
        vbox.Add(_entry);

        Add(vbox);
    }

    private void InitializeCss()
    {
        var captionCssProvider = new ThemedCssProvider();
        _allocatedObjectsDisposable.Add(captionCssProvider);
        captionCssProvider.ThemeWidget(_caption, "velbebex_medium_font_size");

        _allocatedObjectsDisposable.Add(_entryCssProvider = new GarraRioViews.ThemeCssProvider(_entryCss_, null));
        // The entry starts with the enabled class; OnStateChanged swaps it later.
        _entryCssProvider.ThemeWidget(_entry, EnabledSelector);
    }

    private void InitializeGrid()
    {
        Homogeneous = false;
        Valign = Align.Start;
    }

    private void BindMethodDown()
    {
        _allocatedObjectsDisposable.Add(_caption.Localize("CommonTerms.Units"));

        // FromEventPattern hooks the buffer event when subscribed and unhooks it when the
        // subscription is disposed; the select passes each event through unchanged.
        _subscriptionDisposables.Add(
            (from handlerEvent
                in Observable.FromEventPattern<InsertedTextHandler, InsertedTextArgs>(
                    h => _entry.Buffer.InsertedText += h,
                    h => _entry.Buffer.InsertedText -= h)
             select handlerEvent)
            .Subscribe(_ => OnEntryTextChanged()));

        _subscriptionDisposables.Add(
            (from handlerEvent
                in Observable.FromEventPattern<DeletedTextHandler, DeletedTextArgs>(
                    h => _entry.Buffer.DeletedText += h,
                    h => _entry.Buffer.DeletedText -= h)
             select handlerEvent)
            .Subscribe(_ => OnEntryTextChanged()));

        // Changes of CurrentUnit on the view model are delivered to OnMethodDown_CurrentUnit,
        // which writes them into the entry.
        _allocatedObjectsDisposable.Add(_viewModel.AttachMethodUp(
            () => _viewModel.CurrentUnit,
            OnMethodDown_CurrentUnit
        ));

        _allocatedObjectsDisposable.Add(
            (from handlerEvent
                in Observable.FromEventPattern<StateChangedHandler, StateChangedArgs>(
                    h => StateChanged += h,
                    h => StateChanged -= h)
             select handlerEvent)
            .Subscribe(x => OnStateChanged(x.Sender, x.EventArgs)));
    }

    private void OnStateChanged(object o, StateChangedArgs args)
    {
        // IsSensitive also reflects ancestors, so making a parent insensitive switches the entry
        // to the disabled border as well.
        if (IsSensitive)
        {
            // Removing one class before adding the other leaves exactly one of the two on the
            // entry.
            _entry.StyleContext.RemoveClass(DisabledSelector);
            _entry.StyleContext.AddClass(EnabledSelector);
        }
        else
        {
            _entry.StyleContext.RemoveClass(EnabledSelector);
            _entry.StyleContext.AddClass(DisabledSelector);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The event subscriptions are disposed before the widgets they listen to.
            _subscriptionDisposables.Dispose();
            _allocatedObjectsDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
