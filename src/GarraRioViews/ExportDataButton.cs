/*
 * Builds a themed image-and-label button and binds it to an export view model's ExportCommand. The
 * constructor runs three steps in order: it sets the fixed size and rounding, binds the command,
 * and then themes the widget. The theme provider and the command binding share one composite
 * disposable, which is released only when disposing is true. Placeholders in the CSS template are
 * filled when the provider applies it, and the name of the disabled pseudo-class comes from a
 * substitution engine keyed by GTK version.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using System.Collections.Generic;


namespace GarraRioViews;

internal sealed class ExportDataButton : ThemedImageLabelButton
{
  private readonly CompositeDisposable _compositeDisposable = [];
  private readonly SerialDecodingExportDataViewModel _exportDataViewModel;

  public ExportDataButton
    (SerialDecodingExportDataViewModel exportDataViewModel)
    : base("SerialDecoding.Export",
      "IconsImages.General_Export_104x64",
      PositionType.Right,
      false,
      24,
      16,
      Align.Center,
      Align.Center,
      5,
      5,
      "mediumFont")
  {
    _exportDataViewModel = exportDataViewModel;

    InitializeView();

    RegisterObservers();

    ApplyTheme();
  }

  private void InitializeView()
  {
    Rounded = true;
    HeightRequest = 22;
    WidthRequest = 40;
    Hexpand = false;
  }

  private void ApplyTheme()
  {
    // Each selector is paired with a "*" rule, so the colours reach the button's children (icon
    // and label) as well as the button. {{$disabled}} is resolved by the engine defined below.
    const string _ExportButtonSpecificCss = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};


.icon_button,
.icon_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.icon_button:hover,
.icon_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.icon_button:active,
.icon_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.icon_button:{{$disabled}},
.icon_button:{{$disabled}} * {
  border-color: {{ButtonDisabledBorderColor}};
}";


    VariableSubstitutionEngine _substitutionEngine = new VariableSubstitutionEngine();
    // Defines two mappings for $disabled. The entry tied to GtkVersion 3.18 yields "insensitive",
    // and the entry with a null version yields "disabled". The engine decides which entry applies
    // to the running GTK.
    _substitutionEngine.Define
    (
      "disabled", new List<VariableMapping>
      {
        new
        (
          new
            GtkVersion(3, 18),
          "insensitive"
        ),
        new
        (
          null,
          "disabled"
        )
      }
    );


    ThemeCssProvider _themeController = new(_ExportButtonSpecificCss, _substitutionEngine);

    // The provider is kept in the disposables so that it is released together with the button.
    _compositeDisposable.Add(_themeController);


    // Applies the template under the icon_button class, which matches the selectors in the CSS
    // above.
    _themeController.ThemeWidget(this, "icon_button");
  }

  /// <summary>
  /// AttachObserver binds the button to ExportCommand. The returned subscription is kept so that
  /// disposing the button detaches it.
  /// </summary>
  private void RegisterObservers() =>
    _compositeDisposable.Add
    (
      this.AttachObserver
      (
        _exportDataViewModel
          .ExportCommand
      )
    );


  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _compositeDisposable.Dispose();
    }

    base.Dispose(disposing);
  }
}
