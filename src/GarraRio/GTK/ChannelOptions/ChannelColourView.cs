/*
 * Shows a localized colour caption above a colour selector bound to the view model's Colour. The
 * constructor builds, localizes, themes and then calls Invalidate, because each later step uses
 * widgets created in BuildInterface. A binding on Colour passes each new value to the selector
 * through _setColor. Dispose releases the caption, the selector and the bindings together.
 */
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.Common.Types.Drawing;
using Color = Velbebex.Common.Types.Drawing.Color;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions;
public class ChannelColourView : Grid
{
    readonly ChannelColourViewModel _vm;
    readonly CompositeDisposable _disposables = new();
    FixedSizedTextBox _colourLbl;
    ColorSelectControl<ChannelColourViewModel> _colorSelectControl;

    public ChannelColourView(ChannelColourViewModel vm)
    {
        _vm = vm;
        BuildInterface();
        Localize();
        ApplyTheme();
        _vm.Invalidate();
    }

    void BuildInterface()
    {
        _colourLbl = new()
        {
            Halign = Align.Start,
            Hexpand = false,
            Valign = Align.Fill,
            Vexpand = false,
            MaxWidth = 90,
            MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
            MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
            Ellipsize = EllipsizeMode.None,
            CropText = true
        };
        // Min and max font size use the same constant, so the caption does not scale, and text
        // wider than 90 pixels is cropped instead of ellipsized.
        _disposables.Add(_colourLbl);
        Attach(_colourLbl, 0, 0, 1, 1);

        _colorSelectControl = new(
            _vm,
            vm => vm.Colour,
            default
        )
        {
            HeightRequest = 22,
            MarginTop = 5,
            Halign = Align.Fill,
            Hexpand = true
        };
        _disposables.Add(_colorSelectControl);
        Attach(_colorSelectControl, 0, 1, 1, 1);
    }

    void ApplyTheme()
    {
        // The using declaration disposes the provider when this method returns, unlike the other
        // option views, which keep theirs in _disposables.
        using var themedCssProvider = new ThemedCssProvider();
        themedCssProvider.ThemeWidget(_colourLbl);
    }

    void Localize()
    {
        // The localized text goes into ContentText, the property chosen by the expression, not
        // into a plain label's text.
        _disposables.Add(_colourLbl.Localize(() => _colourLbl.ContentText, "CommonTerms.Colour"));
        _disposables.Add(_vm.AttachMethodUp(() => _vm.Colour, _setColor));
    }

    void _setColor(Color c)
    {
        _colorSelectControl.SetColor(c);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) _disposables.Dispose();
        base.Dispose(disposing);
    }
}
