/*
 * Renders one data-source toggle item as a fixed-text button whose label follows the item's Name
 * and whose selected look follows its Enabled flag. The constructor builds the layout, attaches
 * the two property handlers and the toggle observer, and then calls Invalidate on the item. A
 * private CSS provider holds the selected, hover and pressed colours. It is attached to the button
 * only while the item is enabled and is removed again when it is not.
 */
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Pango;
using EllipsizeMode = Pango.EllipsizeMode;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class DataSourceToggleItemView : FixedTextButton
{
    private const string IsSelectedStyle =
        """

            @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
            @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
            @define-color cti_border_selected {{ButtonNormalBorderColor}};

            @define-color cti_fg_hover {{ButtonHoverForegroundColor}};
            @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};

            @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};
            @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};

            .toggleButtonSelected {
              background-color: @cti_bg_selected;
              color: @cti_fg_selected;
              border-radius: {{$normalCornerRadius}};
              border: 1px solid @cti_border_selected;
            }

            .toggleButtonSelected:hover {
              background-color: @cti_bg_hover;
              color: @cti_fg_hover;
            }

            .toggleButtonSelected:active {
              background-color: @cti_bg_pressed;
              color: @cti_fg_pressed;
            }

        """;

    private readonly DataSourceToggleItemViewModel _vm;
    private readonly CompositeDisposable _eventHandlers = new();
    private readonly ThemeCssProvider _cssStylist;
    /// <summary>
    /// Set once disposing has begun, so that HandleIsSelected stops changing the style context of a
    /// widget that is being torn down.
    /// </summary>
    private bool _disposed;

    public DataSourceToggleItemView(DataSourceToggleItemViewModel vm) : base(true, true)
    {
        _vm = vm;
        _cssStylist = new ThemeCssProvider(IsSelectedStyle, null);
        _eventHandlers.Add(_cssStylist);

        Build();
        Bind();
        
        _vm.Invalidate();
    }

    private void Build()
    {
        Hexpand = true;
        Vexpand = true;
        Halign = Align.Fill;
        Valign = Align.Fill;
        HeightRequest = 22;
        // Long names are shortened in the middle, so both the start and the end of the text stay
        // visible.
        Ellipsize = EllipsizeMode.Middle;
    }

    private void Bind()
    {
        _eventHandlers.Add(_vm.AttachMethodUp<bool>(() => _vm.Enabled, HandleIsSelected));
        _eventHandlers.Add(_vm.AttachMethodUp<string>(() => _vm.Name, HandleDisplayName));
        _eventHandlers.Add(this.AttachObserver(_vm.Toggle));
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // Caps the label at the width the button was just given, before the base allocation runs.
        // The middle ellipsis then takes effect at the real width.
        LabelMaxWidth = allocation.Width;
        base.OnSizeAllocated(allocation);
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _eventHandlers.Dispose();
            _disposed = true;
        }
        base.Dispose(disposing);
    }

    private void HandleIsSelected(bool isSelected)
    {
        if (_disposed)
        {
            return;
        }

        if (isSelected)
        {
            // User priority lets the selected colours override the theme's normal button style.
            // The class and the provider are added together and removed together.
            StyleContext.AddProvider(_cssStylist, (uint)StyleProviderPriority.User);
            StyleContext.AddClass("toggleButtonSelected");
        }
        else
        {
            StyleContext.RemoveClass("toggleButtonSelected");
            StyleContext.RemoveProvider(_cssStylist);
        }
    }

    private void HandleDisplayName(string displayName)
    {
        Label = displayName;
    }
}
