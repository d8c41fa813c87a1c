/*
 * Shows one channel's connect-detect state as a centred letter on a rounded, colour-coded
 * background, and rescales the letter whenever the widget is resized. The constructor builds the
 * widget tree first, then the CSS providers, then the view-model subscriptions, because theming
 * and the text and colour handlers all use the label that Construct creates. Status changes swap
 * one of three background classes on this widget's style context. On each size allocation, the
 * font size is recomputed from the allocated space and the font CSS is reloaded. The CSS providers
 * and subscriptions share one disposable collection, which is released in Dispose.
 */
using System;
using System.Globalization;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ConnectDetect;
using System.Reactive.Disposables;

namespace GarraRio.GTK.ConnectDetect;

public class ConnectDetectChannelIndicatorView : Gtk.EventBox
{
    private readonly ConnectDetectChannelIndicatorViewModel viewModel;

    private FixedBox fixedBox;
    private Gtk.Layout layout;
    private Gtk.Label channelLabel;

    /// <summary>
    /// Assigned in ConstructTheming; the null-forgiving initialiser only covers the gap before that
    /// call.
    /// </summary>
    private ThemeCssProvider colorProvider = null!;
    private ThemeCssProvider fontProvider = null!;

    private const string GoodConnectionClass = "goodConnectionBackground";
    private const string NoConnectionClass = "noConnectionBackground";
    private const string UnavailableClass = "unavailableBackground";

    private const string BackgroundSassTemplate = """

@define-color connected_color {{RunningFrameColor}};
@define-color not_connected_color {{StoppedFrameColor}};
@define-color unavailable_color {{MultiStateDisabledForegroundColor}};

.indicator {
  border-radius: {{$largeCornerRadius}};
}

.indicator.goodConnectionBackground {
  background-color: @connected_color;
}

.indicator.noConnectionBackground {
  background-color: @not_connected_color;
}

.indicator.unavailableBackground {
  background-color: @unavailable_color;
}

""";

    private const string FontSassTemplate = """

@define-color font_color {{DialogTitleForegroundColor}};

.channelLetterColor {
  color: @font_color;
}
""";

    private readonly CompositeDisposable viewModelAttachments = [];

    public ConnectDetectChannelIndicatorView(ConnectDetectChannelIndicatorViewModel vm)
    {
        viewModel = vm;

        // This replaces the field initialiser's true (initialisers run before the constructor
        // body); it stays true unless the running GTK minor version is exactly
        // targetGtkMinorVersion.
        gtkIsGreaterThanOrEqualToTargetVersion = !(GtkVersion.GetCurrentGtkVersion().Minor == targetGtkMinorVersion);

        Construct();
        ConstructTheming();
        AttachViewModel();

        viewModel.Invalidate();
    }

    private void Construct()
    {
        Hexpand = true;
        Vexpand = true;

        layout = new Gtk.Layout(null, null)
        {
            Hexpand = true,
            Vexpand = true
        };
        Add(layout);

        // The label sits in a FixedBox inside a Gtk.Layout; OnSizeAllocated sizes the box
        // explicitly to match this widget.
        fixedBox = new FixedBox(true, true);
        layout.Add(fixedBox);

        channelLabel = new Gtk.Label
        {
            Hexpand = false,
            Vexpand = false,
            Halign = Gtk.Align.Center,
            Valign = Gtk.Align.Center,
            Justify = Gtk.Justification.Center
        };
        fixedBox.Add(channelLabel);

        ShowAll();
    }

    private void ConstructTheming()
    {
        colorProvider = new ThemeCssProvider(BackgroundSassTemplate);
        viewModelAttachments.Add(colorProvider);
        // The indicator starts with the unavailable colour until ChangeColor applies the real
        // status.
        colorProvider.ThemeWidget(this, ["indicator", UnavailableClass]);

        // Update using current status
        ChangeColor(viewModel.Status);

        VariableSubstitutionEngine engine = new VariableSubstitutionEngine();

        // GTK versions earlier than 3.20 require font sizes to be set in pt rather than px
        engine.Define("fontSizeUnit", [
            new VariableMapping(new GtkVersion(3, 20), "pt"),
            new VariableMapping(null, "px")
        ]);

        fontProvider = new ThemeCssProvider(FontSassTemplate, engine);
        viewModelAttachments.Add(fontProvider);

        fontProvider.ThemeWidget(channelLabel, ["channelLetterColor", "channelLetterFontSize"]);
    }

    private void ChangeColor(ChannelConnectDetectStatus newStatus)
    {
        // Without a style context, no class is changed and the previous colour stays.
        if (StyleContext is null)
        {
            return;
        }

        // All three classes are removed first so that at most one status class is ever present.
        StyleContext.SafeRemoveClasses([GoodConnectionClass, NoConnectionClass, UnavailableClass]);

        switch (newStatus)
        {
            case ChannelConnectDetectStatus.GoodConnection:
                StyleContext.AddClass(GoodConnectionClass);
                break;
            case ChannelConnectDetectStatus.NoConnection:
                StyleContext.AddClass(NoConnectionClass);
                break;
            case ChannelConnectDetectStatus.Error:
            case ChannelConnectDetectStatus.Unavailable:
            case ChannelConnectDetectStatus.Invalid:
                StyleContext.AddClass(UnavailableClass);
                break;
            // Any other status leaves no background class, so only the border-radius rule of
            // .indicator applies.
            default:
                break;
        }
    }

    /// <summary>
    /// The quadrupled braces in the verbatim interpolated string come out as {{$fontSizeUnit}}, a
    /// placeholder left for fontProvider's substitution engine. Invariant culture keeps a dot as
    /// the decimal separator. For example, 36.5 gives "font-size: 36.5{{$fontSizeUnit}};".
    /// </summary>
    private static string ConvertFontResize(double sizeInPoints)
    {
        return $@"
.channelLetterFontSize {{
font-weight: 500;
font-size: {sizeInPoints.ToString(CultureInfo.InvariantCulture)}{{{{$fontSizeUnit}}}};
}}";
    }

    private void AttachViewModel()
    {
        // The subscription handles are kept so Dispose can detach them from the view model.
        viewModelAttachments.Add(viewModel.AttachMethodUp(() => viewModel.ChannelLetter, ChangeText));
        viewModelAttachments.Add(viewModel.AttachMethodUp(() => viewModel.Status, ChangeColor));
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // Gtk.Layout does not stretch its children, so the box is given the full allocated size
        // for the label to centre in.
        fixedBox.SetSizeRequest(allocation.Width, allocation.Height);

        AutoResizeWriting(allocation.Size.ToVelbebexSize());

        base.OnSizeAllocated(allocation);
    }

    /// <summary>
    /// Lower bound for the computed font size; AssignFontSize rejects values of zero or less.
    /// </summary>
    private readonly double minimumFontSize = FontSizeVariables.ExtraSmallFontSize;
    /// <summary>
    /// Margin taken off each axis before sizing the font.
    /// </summary>
    private readonly Velbebex.Common.Types.Drawing.Size trimmingSize = new(25, 25);
    private readonly uint targetGtkMinorVersion = 14u;
    private readonly bool gtkIsGreaterThanOrEqualToTargetVersion = true;

    private void AutoResizeWriting(Velbebex.Common.Types.Drawing.Size fittingSpace)
    {
        // Example: a 100x80 allocation leaves 75x55.
        Velbebex.Common.Types.Drawing.Size remainingSpace = SubtractSpace(fittingSpace, trimmingSize);

        double calculatedFontSize = AssignFontSize(remainingSpace, minimumFontSize, gtkIsGreaterThanOrEqualToTargetVersion);

        string dynamicFont = ConvertFontResize(calculatedFontSize);

        // The colour rule is sent with every load so that both the colour and size rules are
        // present together.
        string finalTemplate = FontSassTemplate + dynamicFont;

        fontProvider.LoadCss(finalTemplate);

        // Flag the GTK widget style context as dirty to invoke "critical" style manager
        // methods when making programmatic style updates to the label
        channelLabel.StyleContext?.Invalidate();
    }

    private static Velbebex.Common.Types.Drawing.Size SubtractSpace(Velbebex.Common.Types.Drawing.Size availableSpace, Velbebex.Common.Types.Drawing.Size trimming)
    {
        // If either side is no larger than the trimming, both sides become zero. AssignFontSize
        // then returns the minimum size; for example, 30x20 gives 0x0.
        if (availableSpace.Width <= trimming.Width || availableSpace.Height <= trimming.Height)
        {
            return new Velbebex.Common.Types.Drawing.Size(0, 0);
        }

        int width = availableSpace.Width - trimming.Width;
        int height = availableSpace.Height - trimming.Height;

        return new Velbebex.Common.Types.Drawing.Size(width, height);
    }

    private static double AssignFontSize(Velbebex.Common.Types.Drawing.Size space, double minimumSize, bool useFullSize)
    {
        if (minimumSize <= 0d)
        {
            throw new ArgumentException("Minimum font size must be greater than zero");
        }

        if (space.Height <= 0 || space.Width <= 0)
        {
            return minimumSize;
        }

        // The smaller side is used directly, or divided by 1.5 when useFullSize is false. For
        // example, a space of 75x55 gives 55 with full size, or about 36.7 otherwise, and never
        // less than minimumSize.
        double divisor = useFullSize ? 1d : 1.5;

        return Math.Max(Math.Min(space.Height, space.Width) / divisor, minimumSize);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes both CSS providers and the two view-model subscriptions together.
            viewModelAttachments.Dispose();
        }

        base.Dispose(disposing);
    }

    private void ChangeText(char newChannelLetter)
    {
        channelLabel.Text = newChannelLetter.ToString();
    }
}
