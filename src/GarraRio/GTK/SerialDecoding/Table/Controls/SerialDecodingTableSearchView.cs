/*
 * A horizontal search bar for the serial decoding table. From left to right it holds a prompt
 * label, a column picker, either a text entry or a True/False button panel, and search-up and
 * search-down buttons. The entry's text and the view model's SearchString are kept in step in both
 * directions. The view model's IsBoolColumn decides whether the text entry or the True/False panel
 * is visible. Choosing a column selects all text in the entry, and pressing Return in the entry
 * runs SearchDown. One CSS provider themes the label, entry and buttons, and every widget,
 * subscription and event unhook is collected in one CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Table.Controls;

public class SerialDecodingTableSearchView : HBox
{
  /// <summary>
  /// Each class here is applied to one widget through _themeProvider.ThemeWidget in the matching
  /// create method.
  /// </summary>
  private static string s_themeCss = @"
        .bordered-image-button {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
          padding-top: 2px;
          padding-bottom: 2px;
        }

        .bordered-image-button:hover {
          background-color: {{MultiStateHoverBackgroundColor}};
        }

        .search_label {
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
        }

        .placeholder_entry {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 2px;
        }
";

  private readonly CompositeDisposable _disposables = [];
  private readonly SerialDecodingTableSearchViewModel _vm;
  private readonly ThemeCssProvider _themeProvider;
  private Label _searchLabel;
  private PlaceholderEntry _searchTextBox;
  private ThemedImageButton _searchUpButton;
  private ThemedImageButton _searchDownButton;
  private ButtonPanel<SerialDecodingTableSearchViewModel> _boolContainer;
  private SerialDecodingTableSearchColumnView _columnList;

  /// <summary>
  /// Invalidate and ShowAll run only after the layout and the bindings exist.
  /// </summary>
  public SerialDecodingTableSearchView(SerialDecodingTableSearchViewModel vm)
  {
    _vm = vm;
    _themeProvider = new ThemeCssProvider(s_themeCss);

    _disposables.Add(_themeProvider);

    initLayout();
    initReactivePropertyBindings();

    _vm.Invalidate();
    ShowAll();
  }

  private void initLayout()
  {
    _searchLabel = createSearchLabel();

    _columnList = createColumnList();

    _searchTextBox = createTextBox();

    _boolContainer = createBoolContainer();

    _searchUpButton = createButtonUp("SerialDecoding.SearchUp");
    _searchUpButton.MarginRight = 2;

    // Both arrow buttons come from createButtonUp; only the image key differs.
    _searchDownButton = createButtonUp("SerialDecoding.SearchDown");

    PackStart(_searchLabel, false, false, 0);
    PackStart(_columnList, false, false, 0);
    PackStart(_searchTextBox, false, false, 0);
    PackStart(_boolContainer, false, false, 0);
    PackStart(_searchUpButton, false, false, 0);
    PackStart(_searchDownButton, false, false, 0);
  }

  private Label createSearchLabel()
  {
    var ret = new Label
    {
      Halign = Align.Start,
      Valign = Align.Center,
      Hexpand = false,
      Vexpand = false,
      HeightRequest = 15,
      Text = string.Empty,
      MarginRight = 5,
      MarginTop = 2
    };

    _themeProvider.ThemeWidget(ret, "search_label");

    return ret;
  }

  private SerialDecodingTableSearchColumnView createColumnList()
  {
    var ret = new SerialDecodingTableSearchColumnView(_vm.TableSearchColumnVm)
    {
      HeightRequest = 22,
      WidthRequest = 125,
      Halign = Align.Start,
      MarginRight = 5
    };

    _disposables.Add(ret);

    // The matching unsubscribe is registered as a disposable, so disposing the view detaches this
    // handler.
    ret.SelectedColumnChanged += handleColumnChange;

    _disposables.Add(Disposable.Create(() =>
    {
      ret.SelectedColumnChanged -= handleColumnChange;
    }));

    return ret;
  }

  /// <summary>
  /// Selecting all text after a column change means the next keystroke replaces the old search
  /// value.
  /// </summary>
  private void handleColumnChange(string obj)
  {
    _searchTextBox.SelectAllText();
  }

  private PlaceholderEntry createTextBox()
  {
    var ret = new PlaceholderEntry
    {
      HeightRequest = 22,
      WidthRequest = 125,
      Halign = Align.Start,
      Valign = Align.Center,
      Hexpand = false,
      Vexpand = false,
      LocalizePlaceholderText = true,
      PlaceholderText = "SerialDecoding.EnterValue",
      Text = _vm.SearchString,
      MarginRight = 5
    };

    _disposables.Add(ret);

    _themeProvider.ThemeWidget(ret, "placeholder_entry");
    return ret;
  }

  private ButtonPanel<SerialDecodingTableSearchViewModel> createBoolContainer()
  {
    ButtonPanel<SerialDecodingTableSearchViewModel> ret =
      new(_vm)
      {
        HeightRequest = 22,
        WidthRequest = 125,
        Hexpand = false,
        Vexpand = false,
        Halign = Align.Start,
        Valign = Align.Start,
        MarginRight = 5
      };

    _disposables.Add(ret);

    // The True button runs SetQueryToTrue and shows its state from QueryIsTick, and the False
    // button below pairs SetQueryToFalse with QueryIsCross.
    Button tic = ret.CreateButton(
      _vm.SetQueryToTrue,
      vm => vm.QueryIsTick,
      "SerialDecoding.SerialDecodingTrue",
      -1,
      true,
      false,
      -1,
      -1,
      false,
      true);

    _disposables.Add(tic);
    tic.HeightRequest = 22;
    tic.WidthRequest = 64;

    Button cross = ret.CreateButton(
      _vm.SetQueryToFalse,
      vm => vm.QueryIsCross,
      "SerialDecoding.SerialDecodingFalse",
      -1,
      false,
      true,
      -1,
      -1,
      false,
      true);

    _disposables.Add(cross);
    cross.HeightRequest = 22;
    cross.WidthRequest = 64;

    return ret;
  }

  private ThemedImageButton createButtonUp(string imageKey)
  {
    var ret = new ThemedImageButton(imageKey, false, 38, 16, Align.Center, Align.Center)
    {
      Halign = Align.Start,
      Hexpand = false,
      Vexpand = false,
    };

    _disposables.Add(ret);
    _themeProvider.ThemeWidget(ret, "bordered-image-button");

    return ret;
  }

  /// <summary>
  /// Text is synchronised in both directions. SearchString changes are pushed into the entry by
  /// displaySearchText. Entry inserts and deletes are pushed back into SearchString by
  /// handleSearchTextChange. Each side writes only when the two strings differ.
  /// </summary>
  private void initReactivePropertyBindings()
  {
    _disposables.Add(_searchLabel.Localize("SerialDecoding.SearchTextBox.PromptText"));

    _disposables.Add(_vm.AttachMethodUp(() => _vm.SearchString, displaySearchText));

    _disposables.Add(
      Observable
        .FromEventPattern<TextInsertedHandler, TextInsertedArgs>(h => _searchTextBox.TextInserted += h,
          h => _searchTextBox.TextInserted -= h)
        .Subscribe(e => handleSearchTextChange(e.Sender, e.EventArgs))
    );

    _disposables.Add(
      Observable
        .FromEventPattern<TextDeletedHandler, TextDeletedArgs>(h => _searchTextBox.TextDeleted += h,
          h => _searchTextBox.TextDeleted -= h)
        .Subscribe(e => handleSearchTextChange(e.Sender, e.EventArgs))
    );

    // The handler runs on key release, and a hook is registered to remove it on dispose.
    _searchTextBox.KeyReleaseEvent += textbox_KeyPressEvent;

    _disposables.Add(Disposable.Create(() =>
    {
      _searchTextBox.KeyReleaseEvent -= textbox_KeyPressEvent;
    }));

    _disposables.Add(_searchUpButton.AttachObserver(_vm.SearchUp));

    _disposables.Add(_searchDownButton.AttachObserver(_vm.SearchDown));

    _disposables.Add(_vm.AttachMethodUp(() => _vm.IsBoolColumn, setSearchFieldVisibility));

    // The direct call applies the current IsBoolColumn value at once, in addition to the binding.
    setSearchFieldVisibility(_vm.IsBoolColumn);
  }

  private void textbox_KeyPressEvent(object o, KeyReleaseEventArgs args)
  {
    // Return triggers the same command as the search-down button, but only when the command
    // reports that it can execute.
    if (args.Event.Key == Gdk.Key.Return && _vm.SearchDown.CanExecute(null))
    {
      _vm.SearchDown.Execute(null);
    }
  }

  /// <summary>
  /// For a bool column the True/False panel replaces the text entry; otherwise the entry is shown
  /// and the panel hidden. ShowAll then redisplays the box.
  /// </summary>
  private void setSearchFieldVisibility(bool isBoolCol)
  {
    if (isBoolCol)
    {
      _searchTextBox.HideAndDisableShowAll();
      _boolContainer.ShowAndEnableShowAll();
    }
    else
    {
      _boolContainer.HideAndDisableShowAll();
      _searchTextBox.ShowAndEnableShowAll();
    }

    ShowAll();
  }

  private void displaySearchText(string obj)
  {
    // Skipping an equal value avoids resetting the entry's text, and with it the caret, when
    // nothing changed.
    if (!_searchTextBox.Text.Equals(obj))
    {
      _searchTextBox.Text = obj;
    }
  }

  /// <summary>
  /// Both the insert and the delete subscriptions route here; the event arguments are ignored, and
  /// the entry's full current text is read instead.
  /// </summary>
  private void handleSearchTextChange(object o, EventArgs eventArgs)
  {
    if (!_vm.SearchString.Equals(_searchTextBox.Text))
    {
      _vm.SearchString = _searchTextBox.Text;
    }
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Disposing the composite releases the child widgets and the theme provider, and removes the
      // event subscriptions.
      _disposables.Dispose();
    }

    base.Dispose(disposing);
  }
}
