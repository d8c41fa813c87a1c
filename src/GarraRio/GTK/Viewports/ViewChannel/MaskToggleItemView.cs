/*
 * Shows one mask entry as a full-size button whose label, selected styling and availability follow
 * a MaskToggleItemViewModel. The constructor lays out the button, then attaches three property
 * handlers and the Toggle observer, and finally invalidates the view model. The subscriptions and
 * the CSS provider are all kept in mHandlers, so one Dispose call releases them. The two bool
 * handlers add or remove the shared CSS provider together with a style class, and both return
 * early once Dispose has run.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class MaskToggleItemView : FixedTextButton
{
    private readonly MaskToggleItemViewModel mViewModel;
    /// <summary>
    /// Built once from CssString and added to the style context only while the button carries the
    /// toggleButtonSelected or disableButton class.
    /// </summary>
    private readonly ThemeCssProvider mMaskToggleBaseCSSProvider;

    private readonly CompositeDisposable       mHandlers   = new();
    /// <summary>
    /// Set by Dispose so that the bool handlers firing afterwards leave the widget's style context
    /// alone.
    /// </summary>
    private          bool                      mIsDisposed = false;

    public MaskToggleItemView(MaskToggleItemViewModel vm) : base(true, true)
    {
        mViewModel = vm;

        mMaskToggleBaseCSSProvider = new ThemeCssProvider(CssString, null);
        mHandlers.Add(mMaskToggleBaseCSSProvider);

        initializeComponents();
        bindComponentFunctionality();           

        // Runs after the handlers are attached, so any notifications it raises reach them.
        mViewModel.Invalidate();
    }

    /// <summary>
    ///     Responsible for the aesthetics of the components.
    /// </summary>
    private void initializeComponents()
    {
        Hexpand = true;
        Vexpand = true;
        Halign = Align.Fill;
        Valign = Align.Fill;
        HeightRequest = 22;

        // Message Handling
        Ellipsize = Pango.EllipsizeMode.Middle;
    }

    /// <summary>
    ///     Responsible for the component binding.
    /// </summary>
    private void bindComponentFunctionality()
    {
        // Each AttachMethodUp call ties a view model property to an update method, and the
        // returned disposable goes into mHandlers.
        mHandlers.Add(mViewModel.AttachMethodUp(() => mViewModel.IsMaskVisible, UpdateToggleButtonIsMaskVisible));
        mHandlers.Add(mViewModel.AttachMethodUp(() => mViewModel.Name, UpdateToggleButtonName));
        mHandlers.Add(mViewModel.AttachMethodUp(() => mViewModel.IsAvailable, UpdateToggleButtonIsAvailable));
        // Connects the button to the view model's Toggle member, which is detached when mHandlers
        // is disposed.
        mHandlers.Add(this.AttachObserver(mViewModel.Toggle));
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // Runs before the base allocation so the middle-ellipsized label is capped at the new
        // width; a 120-wide allocation gives a LabelMaxWidth of 120.
        LabelMaxWidth = allocation.Width;  // Ellipsize is enabled, so set the max width label to the width of the grid.
        base.OnSizeAllocated(allocation);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the subscriptions and the provider only on an explicit dispose, not from a
            // finalizer.
            mHandlers.Dispose();
            mIsDisposed = true;
        }
        base.Dispose(disposing);
    }

    // Setting the visibility of a mask to toggle button status.
    private void UpdateToggleButtonIsMaskVisible(bool isMaskVisible)
    {
        if (mIsDisposed) return;

        // The provider and the class are added and removed as a pair, because the provider
        // supplies the toggleButtonSelected rule at User priority.
        if (isMaskVisible)
        {
            StyleContext.AddProvider(mMaskToggleBaseCSSProvider, (uint) StyleProviderPriority.User);
            StyleContext.AddClass("toggleButtonSelected");
        }
        else
        {
            StyleContext.RemoveClass("toggleButtonSelected");
            StyleContext.RemoveProvider(mMaskToggleBaseCSSProvider);
        }
    }

    private void UpdateToggleButtonName(string name) =>
        Label = name; 

    // Setting the availability of the button to control visibility and styling.
    private void UpdateToggleButtonIsAvailable(bool isAvailable)
    {
        if (mIsDisposed) return;

        // Sets the visibility of the control.
        this.SetWidgetVisibility(isAvailable);
            
        // Sets state of the control.
        if (isAvailable)
        {
            // Clears the disabled look first, then restores the selected look from the view
            // model's current IsMaskVisible, the same way UpdateToggleButtonIsMaskVisible does.
            StyleContext.RemoveProvider(mMaskToggleBaseCSSProvider);
            StyleContext.RemoveClass("disableButton");

            if (mViewModel.IsMaskVisible)
            {
                StyleContext.AddProvider(mMaskToggleBaseCSSProvider, (uint)StyleProviderPriority.User);
                StyleContext.AddClass("toggleButtonSelected");
            }
            else
            {
                StyleContext.RemoveClass("toggleButtonSelected");
                StyleContext.RemoveProvider(mMaskToggleBaseCSSProvider);
            }
        }
        else
        {
            // The disabled look leaves toggleButtonSelected as it is, so a visible mask that
            // becomes unavailable carries both classes.
            StyleContext.AddProvider(mMaskToggleBaseCSSProvider, (uint) StyleProviderPriority.User);
            StyleContext.AddClass("disableButton");
        }
    }

    /// <summary>
    /// A verbatim, non-interpolated string, so the doubled braces reach ThemeCssProvider unchanged;
    /// its two classes match the names the update methods add and remove.
    /// </summary>
    private const string CssString = @"
    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
    @define-color cti_border_selected {{ButtonNormalBorderColor}};
    @define-color cti_fg_disabled {{MultiStateDisabledBackgroundColor}};
    @define-color cti_bg_disabled {{MultiStateDisabledForegroundColor}};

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

    .disableButton {
      border: 1px solid @cti_bg_disabled;
      border-radius: {{$normalCornerRadius}};
      border: 1px solid {{MultiStateDisabledForegroundColor}};
    }
";
}
