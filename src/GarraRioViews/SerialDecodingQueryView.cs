/*
 * Edits the argument of a serial-decoding filter either as free text in a placeholder entry or
 * through a pair of true/false buttons, and the view model decides which is shown. Text flows both
 * ways: typing writes Query, and a Query change from the view model rewrites the entry. Each side
 * skips the write when the text already matches, so the two handlers don't echo each other.
 * Visibility, enabled and validity changes lead to UpdateVisibility, UpdateQueryTextBoxEnabled or
 * ColorEntry. ColorEntry keeps one state class on the entry to choose its border colour.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Pang = Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Cl = Velbebex.Common.Localisation;
using Ct = Velbebex.Common.Types;

namespace GarraRioViews;
/*==Class==*/
internal sealed class SerialDecodingQueryView : HBox
{
    #region Properties
    private readonly SerialDecodingFilterQueryViewModel _vm;
    private ThemeCssProvider _styleSheet;
    private PlaceholderEntry _queryTextBox;
    /// <summary>
    /// Holds the true and false buttons; UpdateVisibility shows or hides the whole panel as one
    /// unit.
    /// </summary>
    private ButtonPanel<SerialDecodingFilterQueryViewModel> _states;
    #endregion
    #region Properties - Private: CSS
    /// <summary>
    /// .disabled, .valid and .invalid only change the border colour, and ColorEntry guarantees the
    /// entry carries exactly one of them.
    /// </summary>
    private const string StyleFile = 
        """

          .placeholder_entry {
            border-color: {{ButtonNormalBorderColor}};
            border-style: solid;
            border-width: 1px;
            font-size: {{$mediumFont}};
            padding: 2px;
          }

          .disabled {
          border-color: {{UpDownGroupDisabledBorderColor}};
          }

          .valid {
          border-color: {{ButtonNormalBorderColor}};
          }

          .invalid {
          border-color: {{TextBoxErrorBorderColor}};
          }
    """;
    #endregion
    #region Fields
    private readonly CompositeDisposable _disposable = new ();
    #endregion

    #region Constructors
    public SerialDecodingQueryView(SerialDecodingFilterQueryViewModel vm)
    {
        _vm = vm;
        // Initialise creates the entry and button panel that InitialiseColor themes and
        // SubscribeEvents hooks, so these three calls cannot be reordered.
        Initialise();
        InitialiseColor();
        SubscribeEvents();
        // Runs after SubscribeEvents, so every AttachMethodUp handler is already attached.
        vm.Invalidate();
        HeightRequest = 22;
    }
    #endregion
    #region Methods - Dispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
    #region Methods - Initialise
    private void Initialise()
    {
        InitialiseEntry();
        InitialiseStates();
    }

    private void InitialiseEntry()
    {
        _queryTextBox = new ()
        {
            HeightRequest = 22,
            WidthRequest  = 125,
            Halign        = Align.Start,
            Valign        = Align.Center,
            Hexpand       = false,
            Vexpand       = false,
            LocalizePlaceholderText = true,
            PlaceholderText = "SerialDecoding.EnterValue",
            Text          = _vm.Query
        };
        _disposable.Add(_queryTextBox);
        PackStart(_queryTextBox, true, true, 0);
    }

    private void InitialiseStates()
    {
        _states = new ButtonPanel<SerialDecodingFilterQueryViewModel>(_vm)
        {
            Hexpand = true,
            Halign  = Align.Start,
            Valign  = Align.Center
        };
        _disposable.Add(_states);
        PackStart(_states, true, true, 0);
        // The true button runs SetQueryToTrue and takes its pressed state from QueryIsTick; the
        // false button below pairs SetQueryToFalse with QueryIsCross.
        var trueState = _states.CreateButton(_vm.SetQueryToTrue,  vm => vm.QueryIsTick, "SerialDecoding.SerialDecodingTrue", -1, true, false, -1, -1, false, true);
        _disposable.Add(trueState);
        trueState.HeightRequest = 22;
        trueState.WidthRequest  = 64;
        var falseState = _states.CreateButton(_vm.SetQueryToFalse, vm => vm.QueryIsCross, "SerialDecoding.SerialDecodingFalse", -1, false, true, -1, -1, false, true);
        _disposable.Add(falseState);
        falseState.HeightRequest = 22;
        falseState.WidthRequest  = 64;
    }
    #endregion
    #region Methods - Initialise Events
    private void SubscribeEvents()
    {
        _queryTextBox.Changed += QueryTextBoxChanged;
        // Unhooks the entry's Changed handler when _disposable is disposed, because a plain event
        // subscription has no disposable of its own.
        _disposable.Add(Disposable.Create(RemoveEvents));
        _disposable.Add(_vm.AttachMethodUp(() => _vm.Query,
                              QueryTextAltered));
        _disposable.Add(_vm.AttachMethodUp(() => _vm.IsMultiStateVisible,
                              QueryStatesVisibilityChanged));
        _disposable.Add(_vm.AttachMethodUp(() => _vm.IsQueryTextBoxVisible,
                              QueryTextBoxVisibilityChanged));
        _disposable.Add(_vm.AttachMethodUp(() => _vm.IsQueryTextBoxEnabled,
                              QueryTextBoxEnabledChanged));
        _disposable.Add(_vm.AttachMethodUp(() => _vm.IsQueryValid,
                              QueryValidityChanged));
        // Applies the current visibility flags once, since the subscriptions above only react to
        // later changes.
        UpdateVisibility();
    }
    private void InitialiseColor()
    {
        /* Variable.Substitution.Engine */
        var engine = new VariableSubstitutionEngine();
        engine.Define("disabled", new List<VariableMapping>
                                  { new (new GtkVersion(3, 18), "insensitive"),
                                    new (null,                  "disabled") });
        /* Themed.Css.Provider */
        _styleSheet = new ThemeCssProvider(StyleFile, engine);
        _disposable.Add(_styleSheet);
        // Tags the whole box with the view class and the entry with placeholder_entry so the
        // stylesheet rules reach them.
        _styleSheet.ThemeWidget(this, "view");
        _styleSheet.ThemeWidget(_queryTextBox, "placeholder_entry");
        // Sets the entry's first state class; until this call it has no border-colour class at
        // all.
        ColorEntry();
    }
    #endregion 
    private void UpdateQueryTextBoxEnabled()
    {
        _queryTextBox.Sensitive = _vm.IsQueryTextBoxEnabled;
        // Recolours after changing Sensitive, because the disabled class depends on
        // IsQueryTextBoxEnabled as well.
        ColorEntry();
    }
    private void UpdateVisibility()
    {
        // The button panel and the entry are switched independently, so both, either or neither
        // can be visible.
        if (_vm.IsMultiStateVisible)
        {
            _states.ShowAndEnableShowAll();
        }
        else
        {
            _states.HideAndDisableShowAll();
        }
        if (_vm.IsQueryTextBoxVisible)
        {
            _queryTextBox.ShowAndEnableShowAll();
            // Recolours whenever the entry becomes visible, so it shows the state class for the
            // current enabled and validity values.
            ColorEntry();
        }
        else
        {
            _queryTextBox.HideAndDisableShowAll();
        }
        this.ShowAll();
    }
    /*==Methods - Event==*/
    private void QueryTextBoxChanged(object sender, EventArgs e)
    {
        // Writes back only on a real difference; when QueryTextAltered sets the text, this handler
        // fires but finds Query already equal and stops there.
        if (_vm.Query != _queryTextBox.Text)
        {
            _vm.Query = _queryTextBox.Text;
        }
    }
    private void QueryTextAltered(string value)
    {
        // Skips the write when the entry already holds the value, which is the case when the
        // change started from typing in this entry.
        if (_queryTextBox.Text != value)
        {
            _queryTextBox.Text = value;
            // Recolouring here runs only when the text actually changed; validity changes alone
            // reach ColorEntry through QueryValidityChanged.
            ColorEntry();
        }
        
    }
    /*==Methods - Event==*/
    private void RemoveEvents()
    => _queryTextBox.Changed -= QueryTextBoxChanged;
    private void QueryStatesVisibilityChanged(bool isVisible)
    => UpdateVisibility();
    private void QueryTextBoxVisibilityChanged(bool isVisible)
    => UpdateVisibility();
    private void QueryTextBoxEnabledChanged(bool isEnabled)
    => UpdateQueryTextBoxEnabled();
    private void QueryValidityChanged(bool isValid)
    => ColorEntry();
    private void ColorEntry()
    {
        // Disabled takes priority over validity. For example, an enabled entry that is invalid
        // carries invalid; when IsQueryTextBoxEnabled turns false, invalid is removed and disabled
        // is added.
        if(!_vm.IsQueryTextBoxEnabled)
        {
            // Returns early when disabled is already set, because adding it again changes nothing.
            if(_queryTextBox.StyleContext.HasClass("disabled"))
            { return; }
            if(_queryTextBox.StyleContext.HasClass("valid"))
            {
                _queryTextBox.StyleContext.RemoveClass("valid");
            }
            if(_queryTextBox.StyleContext.HasClass("invalid"))
            {
                _queryTextBox.StyleContext.RemoveClass("invalid");
            }
            _queryTextBox.StyleContext.AddClass("disabled");
        }
        else if(_vm.IsQueryValid)
        {
            // Valid branch: clears the other two classes before adding valid, so only one border
            // colour rule ever applies.
            if(_queryTextBox.StyleContext.HasClass("invalid"))
            {
                _queryTextBox.StyleContext.RemoveClass("invalid");
            }
            if(_queryTextBox.StyleContext.HasClass("disabled"))
            {
                _queryTextBox.StyleContext.RemoveClass("disabled");
            }
            _queryTextBox.StyleContext.AddClass("valid");
        }
        else
        {
            // Invalid branch, reached only when the entry is enabled and the query fails
            // validation.
            if(_queryTextBox.StyleContext.HasClass("valid"))
            {
                _queryTextBox.StyleContext.RemoveClass("valid");
            }
            if(_queryTextBox.StyleContext.HasClass("disabled"))
            {
                _queryTextBox.StyleContext.RemoveClass("disabled");
            }
            _queryTextBox.StyleContext.AddClass("invalid");
        }
    }
}
