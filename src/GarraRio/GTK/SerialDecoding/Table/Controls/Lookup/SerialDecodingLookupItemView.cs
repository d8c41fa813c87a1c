/*
 * A toggle button for one lookup item, driven by its view model: the item's name becomes the
 * label, the Enabled flag switches a highlighted "selected" style on and off, and IsTemplateLoaded
 * shows or hides the button. Clicks are forwarded to the view model's ToggleEnabled command. The
 * bindings and the theme provider share one CompositeDisposable, so disposing the view detaches
 * all of them together.
 */
namespace GarraRio.GTK.SerialDecoding.Table.Controls.Lookup;

using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using GarraRioViews;

public class SerialDecodingLookupItemView : FixedTextButton
{
  private readonly Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemViewModel _vm;
  private readonly CompositeDisposable _disposables = new();
  private readonly ThemeCssProvider _themeProvider;

  /// <summary>
  /// Defines only the fi_selected class and its hover and active states, so these colours take
  /// effect only while setSelected has added that class.
  /// </summary>
  private const string SelectedThemeCss = @"
@define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
@define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
@define-color cti_border_selected {{ButtonNormalBorderColor}};

@define-color cti_fg_hover {{ButtonHoverForegroundColor}};
@define-color cti_bg_hover {{ButtonHoverBackgroundColor}};

@define-color cti_fg_pressed {{ButtonPressedForegroundColor}};
@define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};

.fi_selected {
  background-color: @cti_bg_selected;
  color: @cti_fg_selected;
  border-radius: {{$normalCornerRadius}};
  border: 1px solid @cti_border_selected;
}

.fi_selected:hover {
  background-color: @cti_bg_hover;
  color: @cti_fg_hover;
}

.fi_selected:active {
  background-color: @cti_bg_pressed;
  color: @cti_fg_pressed;
}
";

  public SerialDecodingLookupItemView(Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemViewModel vm) : base(false, true)
  {
    _vm = vm;
    _themeProvider = new ThemeCssProvider(SelectedThemeCss);

    _disposables.Add(_themeProvider);

    initLayout();
    initBindings();

    // Runs after initBindings, so the bindings are already attached when the view model is
    // invalidated.
    _vm.Invalidate();
  }

  private void initLayout()
  {
    Hexpand = true;
    Vexpand = true;
    Halign = Align.Fill;
    Valign = Align.Fill;
    // The button starts out excluded from a parent's ShowAll, so it stays hidden until
    // setVisibility(true) clears this flag.
    NoShowAll = true;
    HeightRequest = 22;
    MaxFontSize = FontSizeVariables.SmallFontSize;
    MinFontSize = FontSizeVariables.ExtraSmallFontSize;
    LabelMaxWidth = 270;
    Ellipsize = Pango.EllipsizeMode.Middle;
  }

  private void initBindings()
  {
    // Enabled drives the selected style, Name drives the label text and IsTemplateLoaded drives
    // visibility; every subscription goes into _disposables.
    _disposables.Add(_vm.AttachMethodUp(() => _vm.Enabled, setSelected));
    _disposables.Add(_vm.AttachMethodUp(() => _vm.Name, setText));
    _disposables.Add(_vm.AttachMethodUp(() => _vm.IsTemplateLoaded, setVisibility));
    _disposables.Add(this.AttachObserver(_vm.ToggleEnabled));
  }

  private void setSelected(bool sel)
  {
    if (sel)
    {
      // The provider is attached only while the item is selected, at User priority so its colours
      // override the normal theme; the else branch removes the class first and then the provider.
      StyleContext.AddProvider(_themeProvider, (uint)StyleProviderPriority.User);
      StyleContext.AddClass("fi_selected");
    }
    else
    {
      StyleContext.RemoveClass("fi_selected");
      StyleContext.RemoveProvider(_themeProvider);
    }
  }

  private void setText(string val)
  {
    Label = val;
  }

  private void setVisibility(bool visible)
  {
    if (visible)
    {
      NoShowAll = false;
      ShowAll();
    }
    else
    {
      // NoShowAll is set again before Hide, so a parent's ShowAll keeps the button hidden.
      NoShowAll = true;
      Hide();
    }
  }

  /// <summary>
  /// Disposing the composite detaches every binding and the theme provider before the base button
  /// is disposed.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _disposables.Dispose();
    }

    base.Dispose(disposing);
  }
}
