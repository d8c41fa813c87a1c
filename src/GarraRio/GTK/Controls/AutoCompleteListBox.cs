/*
 * Provides a dropdown-style button that shows the view model's selected item name and, when
 * pressed, opens a popover holding an optional filter entry, optional add and remove buttons, a
 * filterable item list and an optional clear button. The control and the view model share two
 * values, SelectedItem and FilterString, and both sides write them. List picks, the Return key and
 * the clear button push changes into the view model, while view-model selection changes and
 * culture changes come back through UpdateDisplayText. The constructor builds the widgets before
 * any handler or binding is attached, because both of those reach into the widgets. Widgets, the
 * theme provider and every handler detach action are collected in one CompositeDisposable, which
 * Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.GTK;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace GarraRio.GTK.Controls;

/// <summary>
/// Relies on the base button's Pressed event to open the popover. The arrow image and the value
/// label share the button face.
/// </summary>
public class AutoCompleteListBox : FixedTextButton
{
    /// <summary>
    /// Configuration fields are set once in the constructor. The layout flags are read only while
    /// InitializeWidgets builds the popover.
    /// </summary>
    private readonly AutoCompleteListBoxViewModelBase _viewModel;
    private readonly string _placeholderResourceId;
    private readonly bool _showFilter;
    private readonly bool _showAddRemove;
    private readonly bool _showClear;
    private readonly bool _sortItems;
    private readonly int? _popupWidth;
    private readonly string _iconResourceId;

    /// <summary>
    /// These widgets stay null until InitializeWidgets runs. Any member that touches them must not
    /// run before that.
    /// </summary>
    private FixedSizedTextBox _valueTextLabel;
    private ThemedPopover _popover;
    private Grid _popoverBody;
    private PlaceholderEntry _filterEntry;
    private Button _addButton;
    private Button _minusButton;
    private FixedButton _clearButton;
    private FilterableListControl<AutoCompleteListBoxListItem> _autoCompleteList;

    /// <summary>
    /// Resolved during field initialization, before the constructor body runs. It supplies the
    /// placeholder text and the culture-change stream.
    /// </summary>
    private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    /// <summary>
    /// Collects child widgets, the theme provider and the detach actions for every event hookup.
    /// Dispose releases them all together.
    /// </summary>
    private readonly CompositeDisposable _disposable = new();

    /// <summary>
    /// Takes no placeholder resource id, so an empty id and an empty icon id are forwarded.
    /// </summary>
    public AutoCompleteListBox(
        AutoCompleteListBoxViewModelBase viewModel,
        bool showFilter = false,
        bool showAddRemove = false,
        bool showClear = false,
        bool sortItems = true,
        int? popupWidth = null
    )
        : this(viewModel, string.Empty, showFilter, showAddRemove, showClear, sortItems, popupWidth, "") { }

    public AutoCompleteListBox(
        AutoCompleteListBoxViewModelBase viewModel,
        string placeholderResourceId,
        bool showFilter = false,
        bool showAddRemove = false,
        bool showClear = false,
        bool sortItems = true,
        int? popupWidth = null,
        string iconResourceId = ""
    )
        : base(true, true)
    {
        _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        // The placeholder id may be empty but not null, since UpdateDisplayText looks it up
        // whenever nothing is selected.
        _placeholderResourceId = placeholderResourceId ?? throw new ArgumentNullException(nameof(placeholderResourceId));
        _showFilter = showFilter;
        _showAddRemove = showAddRemove;
        _showClear = showClear;
        _sortItems = sortItems;
        _popupWidth = popupWidth;
        _iconResourceId = iconResourceId;

        // The order matters: handlers and bindings hook into widgets created here. The list is
        // then synced to the initial selection, and Invalidate is called only after every
        // subscription exists.
        InitializeWidgets();
        AttachEventHandlers();
        BindViewModel();
        _autoCompleteList.SelectItem(_viewModel.SelectedItem);
        _viewModel.Invalidate();
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public new int WidthRequest
    {
        get => base.WidthRequest;
        set
        {
            base.WidthRequest = value;
            // Keeps the label 16 pixels narrower than the control to leave room for the 16-pixel
            // arrow icon. For example, a width of 200 gives the label a MaxWidth of 184.
            _valueTextLabel.MaxWidth = value - 16;
        }
    }

    /// <summary>
    /// Reports false if the popover has not been created yet.
    /// </summary>
    public bool PopupOpen => _popover?.Visible ?? false;

    private void InitializeWidgets()
    {
        // Setting the minimum and maximum font size to the same value fixes the text size. Long
        // names are cropped with an ellipsis in the middle instead of shrinking.
        _valueTextLabel = new FixedSizedTextBox()
        {
            Hexpand = false,
            Vexpand = false,
            Valign = Align.Center,
            Halign = Align.Fill,
            Yalign = 0.5f,
            Xalign = 0.0f,
            HeightRequest = 22,
            MaxWidth = -1,
            MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
            MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
            CropText = true,
            Ellipsize = Pango.EllipsizeMode.Middle,
            Margin = 0,
            MarginStart = 5,
            MarginEnd = 5,
        }.DisposeWith(_disposable);

        // Hexpand together with End alignment pushes the arrow to the far edge of the button.
        var imageView = new ThemedImage("IconsImages.General_Down_Arrow_40x40", false, 16, 16)
        {
            Halign = Align.End,
            Hexpand = true,
            Valign = Align.Center,
            Vexpand = false,
            Margin = 0,
        }.DisposeWith(_disposable);

        var box = new Box(Orientation.Horizontal, 0) { Halign = Align.Fill, Valign = Align.Fill };

        box.PackStart(_valueTextLabel, false, true, 0);
        box.PackEnd(imageView, false, true, 0);

        Add(box);

        _popoverBody = new Grid { Name = "AutoCompleteListBoxPopupBody" };

        var minusImage = new PlusMinusImage("IconsImages.General_DownButtonMinus_alpha_40x40", 11, 11).DisposeWith(
            _disposable
        );
        // Starts insensitive and is enabled only when the delete command raises CanExecuteChanged
        // and reports it can execute.
        _minusButton = new()
        {
            WidthRequest = 22,
            HeightRequest = 22,
            Halign = Align.Center,
            Valign = Align.Center,
            MarginTop = 5,
            MarginStart = 9,
            Name = "RemoveButton",
            Sensitive = false,
        };
        _minusButton.Add(minusImage);

        // Subtracts the two 22-pixel buttons (44), the entry's own 5+5 margins (10) and the outer
        // 9+9 button margins (18) from the popup width. For example, a width of 300 gives 228.
        // Without a popup width the entry is 168 wide.
        var entryWidth = _popupWidth != null ? _popupWidth.Value - 44 - 10 - 18 : 168;

        // Placeholder localization is off because the placeholder is set to the selected item's
        // raw name, not a resource id.
        _filterEntry = new PlaceholderEntry()
        {
            WidthRequest = entryWidth,
            HeightRequest = 22,
            Valign = Align.Center,
            Halign = Align.Center,
            LocalizePlaceholderText = false,
            MarginStart = 5,
            MarginEnd = 5,
            MarginTop = 5,
            FontSize = FontSizeVariables.AutoCompleteListBoxFontSize,
        }.DisposeWith(_disposable);

        var plusImage = new PlusMinusImage("IconsImages.General_UpButtonPlus_alpha_40x40", 11, 11).DisposeWith(
            _disposable
        );
        // Like the minus button, it stays insensitive until the add command's CanExecuteChanged
        // handler enables it.
        _addButton = new()
        {
            WidthRequest = 22,
            HeightRequest = 22,
            Halign = Align.Center,
            Valign = Align.Center,
            MarginTop = 5,
            MarginEnd = 9,
            Name = "AddButton",
            Sensitive = false,
        };
        _addButton.Add(plusImage);

        _clearButton = new FixedButton(true, true)
        {
            WidthRequest = 64,
            HeightRequest = 22,
            Halign = Align.End,
            Valign = Align.Center,
            MarginBottom = 5,
            MarginEnd = 9,
            Name = "ClearButton",
        }.DisposeWith(_disposable);
        // Gives the clear button its label text through the localization key; the returned
        // subscription is disposed with the control.
        _clearButton.Localize("Legacy.key.Clear").DisposeWith(_disposable);

        // This reads _filterEntry.Text, so it has to run after the entry above has been created.
        SetClearButtonSensitivity();

        // When sorting is disabled through the constructor flag, the comparer is still passed to
        // the list but with SortingEnabled set to false.
        var comparer = new AutoCompleteListBoxComparer { SortingEnabled = _sortItems };

        // Uses the popup width less 18, so 300 gives 282. The default is 222.
        var listViewWidth = _popupWidth != null ? _popupWidth.Value - 18 : 222;

        // Builds the list over the view model's ItemSource and shows each item's Name. A null item
        // gets no text and no icon.
        _autoCompleteList = new FilterableListControl<AutoCompleteListBoxListItem>(
            _viewModel.ItemSource,
            item => item?.Name,
            comparer,
            item => item?.ShowIcon ?? false,
            _iconResourceId
        )
        {
            HeightRequest = 266,
            WidthRequest = listViewWidth,
            MarginTop = 5,
            MarginBottom = 5,
            MarginStart = 9,
            Name = "ListView",
        }.DisposeWith(_disposable);

        // The row is packed as minus, entry, add. Widgets left out by the flags are still created
        // and bound, just never shown.
        var filterBox = new Box(Orientation.Horizontal, 0) { Homogeneous = false };

        if (_showAddRemove)
        {
            filterBox.PackStart(_minusButton, false, false, 0);
        }

        if (_showFilter)
        {
            filterBox.PackStart(_filterEntry, false, false, 0);
        }
        if (_showAddRemove)
        {
            filterBox.PackStart(_addButton, false, false, 0);
        }

        // The grid uses row 0 for the filter row, row 1 for the list, and row 2 for the clear
        // button when it is enabled.
        _popoverBody.Attach(filterBox, 0, 0, 1, 1);
        _popoverBody.Attach(_autoCompleteList, 0, 1, 1, 1);

        if (_showClear)
        {
            _popoverBody.Attach(_clearButton, 0, 2, 1, 1);
        }

        // The popover is anchored below this control and hosts the grid.
        _popover = new ThemedPopover(this) { Position = PositionType.Bottom, Child = _popoverBody }.DisposeWith(
            _disposable
        );

        // Must come last, because the theme is applied to widgets created above.
        ApplyTheme();
    }

    private void AttachEventHandlers()
    {
        // The detach action is registered at the same time, so disposal unhooks the handler.
        Pressed += OnListBoxPressed;
        _disposable.Add(Disposable.Create(DetachEventHandlers));
    }

    /// <summary>
    /// Every hookup below is paired with a Disposable.Create that unhooks it when _disposable is
    /// disposed.
    /// </summary>
    protected void BindViewModel()
    {
        _disposable.Add(_localizer.CultureChanged.Subscribe(OnCultureChanged));

        // The returned registration is stored so the SelectedItem callback stops when the control
        // is disposed.
        _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SelectedItem, OnSelectionChanged));
        _addButton.Clicked += OnAddButtonClicked;
        _disposable.Add(Disposable.Create(DetachAddButtonClicked));

        _viewModel.AddListItemCommand.CanExecuteChanged += OnAddCanExecuteChanged;
        _disposable.Add(Disposable.Create(DetachAddCanExecuteChanged));

        _minusButton.Clicked += OnMinusButtonClicked;
        _disposable.Add(Disposable.Create(DetachMinusButtonClicked));

        _viewModel.DeleteListItemCommand.CanExecuteChanged += OnMinusCanExecuteChanged;
        _disposable.Add(Disposable.Create(DetachMinusCanExecuteChanged));

        _clearButton.Clicked += OnClearButtonClicked;
        _disposable.Add(Disposable.Create(DetachClearButtonClicked));

        _autoCompleteList.SelectedItemChanged += OnListSelectionChanged;
        _disposable.Add(Disposable.Create(DetachListSelectionChanged));

        // Insertions and deletions both go to the same handler, so every edit refilters the list.
        _filterEntry.TextInserted += OnFilterStringChanged;
        _disposable.Add(Disposable.Create(DetachTextInserted));

        _filterEntry.TextDeleted += OnFilterStringChanged;
        _disposable.Add(Disposable.Create(DetachTextDeleted));

        _filterEntry.KeyPressEvent += OnFilterEntryKeyPressed;
        _disposable.Add(Disposable.Create(DetachFilterEntryKeyPressed));
    }

    /// <summary>
    /// Copies the name into FilterString before setting the selection, then closes the popover.
    /// </summary>
    private void OnListSelectionChanged(AutoCompleteListBoxListItem selectedItem)
    {
        _viewModel.FilterString = selectedItem?.Name;
        _viewModel.SelectedItem = selectedItem;
        ClosePopover();
    }

    /// <summary>
    /// With no selection, shows the localized placeholder and resets the entry, FilterString and
    /// list selection. Otherwise it shows the name and highlights the item in the list. In both
    /// cases it recomputes the clear button state.
    /// </summary>
    private void UpdateDisplayText()
    {
        if (_viewModel.SelectedItem == null)
        {
            _valueTextLabel.ContentText = _localizer.GetString(_placeholderResourceId) ?? string.Empty;
            _filterEntry.PlaceholderText = string.Empty;
            _filterEntry.Text = string.Empty;
            _viewModel.FilterString = string.Empty;
            _autoCompleteList.ClearSelection();
        }
        else
        {
            _valueTextLabel.ContentText = _viewModel.SelectedItem.Name ?? string.Empty;
            _filterEntry.PlaceholderText = _viewModel.SelectedItem.Name ?? string.Empty;
            _autoCompleteList.SelectItem(_viewModel.SelectedItem);
        }
        SetClearButtonSensitivity();
    }

    private void SetClearButtonSensitivity()
    {
        // Clear is enabled when an item is selected or when filter text has been typed.
        _clearButton.Sensitive = _viewModel.SelectedItem != null || !string.IsNullOrEmpty(_filterEntry.Text) ;
    }

    private void OnPopoverOpened()
    {
        // Clearing non-empty text raises TextDeleted, so OnFilterStringChanged runs here before
        // FilterString is set on the following line.
        _filterEntry.Text = string.Empty;
        _filterEntry.PlaceholderText = _viewModel.SelectedItem?.Name ?? string.Empty;
        _viewModel.FilterString = _viewModel.SelectedItem?.Name ?? string.Empty;
        _autoCompleteList.SelectItem(_viewModel.SelectedItem);
    }

    private void OnFilterStringChanged(object sender, EventArgs e)
    {
        // Writes to the view model only when the value differs, so an unchanged value is not set
        // again.
        if (_viewModel.FilterString != _filterEntry.Text)
        {
            _viewModel.FilterString = _filterEntry.Text;
        }

        _autoCompleteList.ApplyFilter(_viewModel.FilterString);
        SetClearButtonSensitivity();
    }

    /// <summary>
    /// ConnectBefore runs this handler before the entry's own key handling.
    /// </summary>
    [GLib.ConnectBefore]
    private void OnFilterEntryKeyPressed(object o, KeyPressEventArgs args)
    {
        if (args.Event.Key == Gdk.Key.Return)
        {
            TrySelectSingleListedItem();
        }
    }

    /// <summary>
    /// Selects only when exactly one item passes the filter. With zero or several matches the
    /// popover stays open.
    /// </summary>
    private void TrySelectSingleListedItem()
    {
        IList<AutoCompleteListBoxListItem> filteredValues = _autoCompleteList.GetFilteredItems();
        if (filteredValues.Count != 1)
        {
            return;
        }

        _viewModel.SelectedItem = filteredValues.FirstOrDefault();

        ClosePopover();
    }

    /// <summary>
    /// Runs the add command, then closes the popover.
    /// </summary>
    private void OnAddButtonClicked(object sender, EventArgs e)
    {
        _viewModel.AddListItemCommand.Execute(null);
        ClosePopover();
    }

    private void OnAddCanExecuteChanged(object sender, EventArgs e)
    {
        _addButton.Sensitive = _viewModel.AddListItemCommand.CanExecute(null);
    }

    private void OnMinusButtonClicked(object sender, EventArgs e)
    {
        _viewModel.DeleteListItemCommand.Execute(null);
    }

    private void OnMinusCanExecuteChanged(object sender, EventArgs e)
    {
        _minusButton.Sensitive = _viewModel.DeleteListItemCommand.CanExecute(null);
    }

    /// <summary>
    /// Clears the selection and filter first so UpdateDisplayText takes its no-selection branch.
    /// Focus then returns to the entry for new typing.
    /// </summary>
    private void OnClearButtonClicked(object sender, EventArgs e)
    {
        _viewModel.SelectedItem = null;
        _viewModel.FilterString = string.Empty;
        _filterEntry.Text = string.Empty;

        UpdateDisplayText();

        _filterEntry.GrabFocus();
    }

    private void OnListBoxPressed(object sender, EventArgs e)
    {
        HideShowPopup();
    }

    /// <summary>
    /// Refreshes the entry and list from the current selection before the popover becomes visible.
    /// </summary>
    private void HideShowPopup()
    {
        OnPopoverOpened();

        _popover.ShowAll();
    }

    private void ClosePopover()
    {
        _popover.Hide();
    }

    private void ApplyTheme()
    {
        // The {{$disabled}} placeholder resolves to the insensitive pseudo-class through the 3.18
        // version entry and to disabled through the null-version entry, following GTK's renaming
        // of that widget state.
        VariableSubstitutionEngine engine = new();
        engine.Define(
            "disabled",
            new List<VariableMapping>()
            {
                new(new GtkVersion(3, 18, null), "insensitive"),
                new(null, "disabled"),
            }
        );

        // Fills the template and attaches the named style classes. The provider is added to
        // _disposable so it is released with the control.
        ThemeCssProvider themeManager = new(themeTemplate, engine);
        themeManager.ThemeWidget(_popoverBody, ["body"]);
        themeManager.ThemeWidget(_filterEntry, ["filter_string_entry"]);
        themeManager.ThemeWidget(_addButton, ["plus_minus_button"]);
        themeManager.ThemeWidget(_minusButton, ["plus_minus_button"]);

        _disposable.Add(themeManager);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Hides the popover before disposing the shared collection, which also unhooks every
            // registered handler.
            ClosePopover();
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// CSS template whose {{...}} placeholders are filled by ThemeCssProvider. The $disabled name
    /// comes from the engine defined in ApplyTheme.
    /// </summary>
    static string themeTemplate =
        @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fb_fg_disabled {{ButtonDisabledForegroundColor}};
@define-color fb_bg_disabled {{ButtonDisabledBorderColor}};
@define-color fb_border_disabled {{ButtonDisabledBorderColor}};

@define-color arb_background_normal {{UpDownButtonNormalBackgroundColor}};
@define-color arb_background_pressed {{UpDownButtonPressedBackgroundColor}};
@define-color arb_background_selected {{UpDownButtonSelectedBackgroundColor}};
@define-color arb_background_insensitive {{UpDownButtonDisabledBackgroundColor}};
@define-color arb_background_hover {{UpDownButtonHoverBackgroundColor}};
@define-color arb_foreground_normal {{UpDownButtonNormalForegroundColor}};
@define-color arb_foreground_pressed {{UpDownButtonPressedForegroundColor}};
@define-color arb_foreground_selected {{UpDownButtonSelectedForegroundColor}};
@define-color arb_foreground_insensitive {{UpDownButtonDisabledForegroundColor}};
@define-color arb_foreground_hover {{UpDownButtonHoverForegroundColor}};

.plus_minus_button {
  background-image: none;
  background-color: @arb_background_normal;
  border-radius: {{$normalCornerRadius}};
  padding: 0px;
}

.plus_minus_button:hover {
  background-image: none;
  background-color: @arb_background_hover;
  color: @arb_foreground_hover;
}

.plus_minus_button:active {
  background-image: none;
  background-color: @arb_background_pressed;
  color: @arb_foreground_pressed;
}

.plus_minus_button:selected {
  background-image: none;
  background-color: @arb_background_selected;
  color: @arb_foreground_selected;
}

.plus_minus_button:{{$disabled}} {
  background-image: none;
  background-color: @arb_background_insensitive;
  color: @arb_foreground_insensitive;
}

.body {
  background-color: {{DialogBackgroundColor}};
}

.filter_string_entry {
  border-color: {{ButtonNormalBorderColor}};
  border-style: solid;
  border-width: 1px;
  border-radius: {{$normalCornerRadius}};
  font-size: {{$autoCompleteListBoxFont}};
  padding: 2px;
}
";

    private void DetachEventHandlers() => Pressed -= OnListBoxPressed;

    /// <summary>
    /// Ignores the new culture and redraws so the placeholder text is looked up again.
    /// </summary>
    private void OnCultureChanged(CultureInfo _) => UpdateDisplayText();

    /// <summary>
    /// Ignores the passed item and rereads SelectedItem from the view model.
    /// </summary>
    private void OnSelectionChanged(AutoCompleteListBoxListItem _) => UpdateDisplayText();

    private void DetachAddButtonClicked() => _addButton.Clicked -= OnAddButtonClicked;

    private void DetachAddCanExecuteChanged() => _viewModel.AddListItemCommand.CanExecuteChanged -= OnAddCanExecuteChanged;

    private void DetachMinusButtonClicked() => _minusButton.Clicked -= OnMinusButtonClicked;

    private void DetachMinusCanExecuteChanged() => _viewModel.DeleteListItemCommand.CanExecuteChanged -= OnMinusCanExecuteChanged;

    private void DetachClearButtonClicked() => _clearButton.Clicked -= OnClearButtonClicked;

    private void DetachListSelectionChanged() => _autoCompleteList.SelectedItemChanged -= OnListSelectionChanged;

    private void DetachTextInserted() => _filterEntry.TextInserted -= OnFilterStringChanged;

    private void DetachTextDeleted() => _filterEntry.TextDeleted -= OnFilterStringChanged;

    private void DetachFilterEntryKeyPressed() => _filterEntry.KeyPressEvent -= OnFilterEntryKeyPressed;
}
