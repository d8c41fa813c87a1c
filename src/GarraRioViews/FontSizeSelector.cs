/*
 * Lays out two themed image buttons side by side that drive a table font-size view model's FontUp
 * and FontDown members. The constructor creates the CSS provider first, because CreateButton
 * themes each button with it as the button is built. It then packs and binds the buttons, calls
 * Invalidate on the view model, and shows everything. The buttons, the provider and both bindings
 * all go into one composite disposable, which is released when disposing is true.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;


namespace GarraRioViews;

internal sealed class FontSizeSelector : HBox
{
  private readonly CompositeDisposable _compositeDisposable = [];
  private readonly SerialDecodingTableFontSizeViewModel _tableFontSizeController;
  private readonly ThemeCssProvider _themeController;

  private ThemedImageButton _fontDownButton;
  private ThemedImageButton _fontUpButton;


  public FontSizeSelector
    (SerialDecodingTableFontSizeViewModel tableFontSizeController)
  {
    _tableFontSizeController = tableFontSizeController;


    // This must be assigned before InitializeView runs, since CreateButton calls ThemeWidget on
    // it. The null argument passes no substitution engine, unlike the export button.
    _themeController = new ThemeCssProvider(_iconButtonCss, null);
    _compositeDisposable.Add(_themeController);


    InitializeView();
    RegisterObservers();


    // Called only after both bindings exist, so anything the view model publishes in response
    // already has attached observers.
    _tableFontSizeController.Invalidate();


    ShowAll();
  }

  private void InitializeView()
  {
    _fontUpButton = CreateButton("SerialDecoding.FontSizeUp");
    // The up button is packed first, so this margin is the 2 px gap between the two buttons.
    _fontUpButton.MarginRight = 2;
    _fontDownButton = CreateButton("SerialDecoding.FontSizeDown");


    PackStart(_fontUpButton,
      false,
      false,
      0);
    PackStart
    (_fontDownButton,
      false,
      false,
      0);
  }

  private ThemedImageButton CreateButton(string referenceKey)
  {
    ThemedImageButton _newButton =
      new(referenceKey, false, 38, 16, Align.Center, Align.Center, null) { Halign = Align.Start, Hexpand = false, Vexpand = false };
    // The selector owns each button it creates, so disposing the selector also disposes both
    // buttons.
    _compositeDisposable.Add(_newButton);

    _themeController.ThemeWidget(_newButton, "bordered-image-button");

    return _newButton;
  }

  /// <summary>
  /// Binds the up button to FontUp and the down button to FontDown. Each subscription is kept so
  /// that it is detached on dispose.
  /// </summary>
  private void RegisterObservers()
  {
    _compositeDisposable.Add
    (
      _fontUpButton.AttachObserver
      (
        _tableFontSizeController
          .FontUp
      )
    );

    _compositeDisposable.Add
    (
      _fontDownButton
        .AttachObserver
        (
          _tableFontSizeController
            .FontDown
        )
    );
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _compositeDisposable.Dispose();
    }

    base.Dispose(disposing);
  }


  /// <summary>
  /// CSS for the bordered-image-button class that CreateButton applies. The {{...}} tokens are
  /// filled in when the provider applies the template.
  /// </summary>
  private const string _iconButtonCss = @"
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
        }";
}
