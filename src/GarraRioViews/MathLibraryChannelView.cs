/*
 * Draws one row of a maths channel list: a check button, a name label and, in the loaded section
 * only, a Save button, all mirroring a MathLibraryChannelViewModel. Changes to Active, Name,
 * Selected and IsEnabled flow from the view model into the widgets. Toggling the check box writes
 * Active back, a double press runs EditCommand, and a primary-button release runs
 * SelectMathMathChannelCommand. Selection adds the selected style class to the title box, which
 * the themed CSS paints with the highlighted background. Child widgets, event hookups and
 * view-model subscriptions all go into one CompositeDisposable that Dispose releases.
 */
using Gdk;
using Gtk;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.MathsChannels;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace GarraRioViews;

internal sealed class MathLibraryChannelView : EventBox
{
    private VariableSubstitutionEngine _themeSubstitutionEngine;
    private ThemeCssProvider _cssProvider;
    private readonly CompositeDisposable _subscriptions;
    private FixedSizedTextBox _nameLabel;
    private FixedButton _saveButton;
    private CheckButton _checkButton;
    private HBox _titleBox;
    /// <summary>
    /// Cached selection state, so IsSelected only restyles when the value actually changes.
    /// </summary>
    private bool _isSelected;
    private readonly MathLibraryChannelViewModel _viewModel;
    public MathLibraryChannelView(MathLibraryChannelViewModel viewModel)
    {
        _subscriptions = new CompositeDisposable();

        _viewModel = viewModel;

        // The order matters: widgets must exist before _SetupSubscriptions hooks their events, and
        // _titleBox must exist before _UpdateBorderTheme themes it.
        _InitializeComponent();
        _SetupSubscriptions();
        _UpdateBorderTheme();

        // Called after the handlers are attached.
        ViewModel.Invalidate();
    }

    /// <summary>
    /// MarginLeft is set before _GenerateNameLabel runs, because the label width calculation reads
    /// it.
    /// </summary>
    private void _InitializeComponent()
    {
        MarginLeft = 10;
        HeightRequest = 22;

        _titleBox = new HBox();

        _nameLabel = _GenerateNameLabel();

        _checkButton = _GenerateCheckButton();

        _titleBox.PackStart(_checkButton, false, false, 0);
        _titleBox.PackStart(_nameLabel, false, false, 0);

        var root = new HBox();

        root.PackStart(_titleBox, false, false, 0);

        if (ViewModel.InLoadedSection)
        {
            _saveButton = new FixedButton(true, true)
            {
                WidthRequest = 59,
                MarginLeft = 6,
                Halign = Align.End
            };

            root.PackStart(_saveButton, false, false, 0);
        }

        Add(root);
    }

    private FixedSizedTextBox _GenerateNameLabel()
    {
        // With MarginLeft 10 and MarginRight at the GTK default of 0, this is 182 - 37 = 145. In
        // the loaded section the Save button's 59 px width and 6 px margin are then taken off,
        // leaving 80.
        var node_width = 182 - (10 + MarginLeft + MarginRight + 3 + 4 + 10);
        node_width = ViewModel.InLoadedSection ? node_width - 59 - 6 : node_width;

        var nameLabel = new FixedSizedTextBox()
        {
            Valign = Align.Center,
            Halign = Align.Center,
            Hexpand = false,
            Vexpand = false,
            WidthRequest = node_width,
            MaxWidth = node_width,
            MarginRight = 10,
            Ellipsize = Pango.EllipsizeMode.Middle,
            CropText = true,
            MaxFontSize = FontSizeVariables.MediumFontSize,
            Name = "ChannelNameLabel"
        };

        // Putting the label in the composite disposes it together with the row.
        _subscriptions.Add(nameLabel);

        return nameLabel;
    }

    private CheckButton _GenerateCheckButton()
    {
        var checkButton = new CheckButton()
        {
            MarginTop = 2,
            MarginBottom = 2,
            MarginLeft = 2,
            MarginRight = 2,
            WidthRequest = 10,
        };

        _subscriptions.Add(checkButton);

        return checkButton;
    }

    /// <summary>
    /// Marks only double-press events on the check button as handled, which stops them there.
    /// </summary>
    private void HandleNotEnabled(object sender, ButtonPressEventArgs args)
    {
        if (args.Event.Type == EventType.TwoButtonPress)
        {
            args.RetVal = true;
        }
    }
    
    private void _SetupSubscriptions()
    {
        _subscriptions.Add(ViewModel.AttachMethodUp(() => ViewModel.Active, OnActiveChanged));
        _subscriptions.Add(ViewModel.AttachMethodUp(() => ViewModel.Name, OnNameChanged));
        _subscriptions.Add(ViewModel.AttachMethodUp(() => ViewModel.Selected, OnSelectedChanged));
        _subscriptions.Add(ViewModel.AttachMethodUp(() => ViewModel.IsEnabled, OnIsEnabledChanged));

        ButtonPressEvent += ChannelButtonPress;
        // Each Disposable.Create pairs an event hookup with its removal, so disposing the
        // composite detaches the handlers.
        _subscriptions.Add(System.Reactive.Disposables.Disposable.Create(() => ButtonPressEvent -= ChannelButtonPress));

        _checkButton.Toggled += OnCheckButtonToggled;
        _checkButton.ButtonPressEvent += HandleNotEnabled;
        _subscriptions.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
            _checkButton.Toggled -= OnCheckButtonToggled;
            _checkButton.ButtonPressEvent -= HandleNotEnabled;
        }));

        // _saveButton only exists in the loaded section, so localising it and binding it to
        // SaveToLibraryCommand is guarded by the same check.
        if (ViewModel.InLoadedSection)
        {
            _subscriptions.Add(_saveButton.Localize("CommonTerms.Save"));
            _subscriptions.Add(_saveButton.AttachObserver(ViewModel.SaveToLibraryCommand));
        }
    }

    private void OnActiveChanged(bool active)
    {
        _checkButton.Active = active;
    }

    private void OnNameChanged(string name)
    {
        _nameLabel.ContentText = name;
    }

    private void OnSelectedChanged(bool selected)
    {
        IsSelected = selected;
    }

    private void OnIsEnabledChanged(bool isEnabled)
    {
        Sensitive = isEnabled;
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Skipping equal values avoids redundant style-class changes and invalidation.
            if (_isSelected == value) return;

            _isSelected = value;
            _SetBackgroundColour();
        }
    }

    private void ChannelButtonPress(object sender, ButtonPressEventArgs args)
    {
        // Single presses are ignored here, because selection is handled on release in
        // OnButtonReleaseEvent.
        if (args.Event.Type == EventType.TwoButtonPress)
        {
            ViewModel.EditCommand.Execute(null);
        }
    }

    private void _SetBackgroundColour()
    {
        if (_isSelected)
        {
            _titleBox.StyleContext.AddClass("selected");
        }
        else
        {
            _titleBox.StyleContext.RemoveClass("selected");
        }

        // Invalidates the row's style context so the added or removed selected class is restyled.
        StyleContext.Invalidate();
    }

    private void OnCheckButtonToggled(object sender, EventArgs args)
    {
        // Pushes the user's toggle back into the view model, which is the reverse direction of
        // OnActiveChanged.
        ViewModel.Active = _checkButton.Active;
    }

    private void _UpdateBorderTheme()
    {
        if (_themeSubstitutionEngine == null)
            _themeSubstitutionEngine = new VariableSubstitutionEngine();

        _themeSubstitutionEngine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        });

        const string themeTemplate = @"
.bordered_box {
  border-style: solid;
  border-width: 1px;
  border-color: {{UpDownGroupEnabledBorderColor}};
  color: {{UpDownGroupContainerEnabledForegroundColor}};
  border-radius: {{$normalCornerRadius}};
  background-image: none;
  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};
}

.bordered_box.selected {
  background-color: {{UpDownGroupContainerHighlightedBackgroundColor}};
}

.bordered_box:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}}
}";

        if (_cssProvider == null)
        {
            _cssProvider = new ThemeCssProvider(themeTemplate, _themeSubstitutionEngine);
        }
        else
        {
            _cssProvider.LoadCss(themeTemplate);
        }

        _cssProvider.ThemeWidget(_titleBox, "bordered_box", false);
        // Outside the library section the title box is forced into the insensitive state, so the
        // template's .bordered_box:{{$disabled}} rule applies with the version-dependent state
        // name.
        if (!ViewModel.InLibrarySection)
        {
            // We never want the LHS controls to be enabled
            _titleBox.StyleContext.State = StateFlags.Insensitive;
        }
    }

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
        // Non-primary releases are left unhandled, and a primary release selects the channel
        // before deferring to the base handler for the return value.
        if (evnt.Button != 1) return false;

        ViewModel.SelectMathMathChannelCommand.Execute(null);

        return base.OnButtonReleaseEvent(evnt);
    }

    public MathLibraryChannelViewModel ViewModel => _viewModel;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Also disposes the label and check button that were added to the composite.
            _subscriptions.Dispose();
        }

        base.Dispose(disposing);
    }
}
