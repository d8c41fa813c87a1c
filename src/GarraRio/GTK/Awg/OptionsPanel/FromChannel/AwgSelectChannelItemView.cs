using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel
{
  /// <summary>
  /// View of <see cref="AwgSelectChannelItemViewModel"/>
  /// </summary>
  public class AwgSelectChannelItemView : FixedTextButton
  {
    #region Fields

    private readonly AwgSelectChannelItemViewModel viewModel;

    private bool isDisposed = false;

    /// <summary>
    /// The placeholders in double braces are filled in by ThemeCssProvider; no variable engine is
    /// passed in, so only the built-in names are available.
    /// </summary>
    private const string SelectedButtonCss = @"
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
    }";

    private readonly CompositeDisposable eventSubscriptions = new CompositeDisposable();

    /// <summary>
    /// One provider per button; it is attached to the StyleContext only while the item is selected.
    /// </summary>
    private readonly ThemeCssProvider sharedCss = new ThemeCssProvider(SelectedButtonCss, null);

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgSelectChannelItemView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views. The viewmodel is an instance of <see cref="AwgSelectChannelItemViewModel"/></param>
    public AwgSelectChannelItemView(AwgSelectChannelItemViewModel vm) : base(true, true)
    {
      this.viewModel = vm;
      // Added first so the provider is disposed along with the bindings, even if it is never
      // attached.
      eventSubscriptions.Add(sharedCss);
      InitializeComponent();
      BindComponent();

      // Forces the view model to push out its current state, so IsSelected and Name reach the
      // button straight away.
      this.viewModel.Invalidate();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      this.HeightRequest = 22;
      this.WidthRequest = 45;
      this.Ellipsize = Pango.EllipsizeMode.Middle;
    }

    /// <summary>
    /// Binds the eventHandlers and properties for the components.
    /// </summary>
    private void BindComponent()
    {
      // UpdateDisplay runs whenever IsSelected changes, including on the Invalidate call in the
      // constructor.
      eventSubscriptions.Add(viewModel.AttachMethodUp(() => viewModel.IsSelected, UpdateDisplay));
      // The button caption follows the view model's Name.
      eventSubscriptions.Add(this.AttachPropertyUp(viewModel, () => this.Label, () => viewModel.Name));

      eventSubscriptions.Add(this.AttachObserver(viewModel.Select));
    }

    /// <summary>
    /// <para>
    /// Callback for when the <see cref="AwgSelectChannelItemViewModel.IsSelected" /> property of 
    /// the ViewModel changes.
    /// </para>
    /// </summary>
    /// <param name="isSelected">
    /// True if this ViewModel is now selected and False if it is deselected.
    /// </param>
    private void UpdateDisplay(bool isSelected)
    {
      // Bindings can still fire after Dispose has begun; touching StyleContext at that point would
      // reach a widget that is being torn down.
      if (isDisposed)
      {
        return;
      }

      if (isSelected)
      {
        // Priority 800 puts this provider above the theme's priority of 600 and the settings
        // priority of 400, so the selected colours win.
        this.StyleContext.AddProvider(sharedCss, 800);
        this.StyleContext.AddClass("toggleButtonSelected");
      }
      else
      {
        // Removing the class and the provider brings back the normal button look.
        this.StyleContext.RemoveClass("toggleButtonSelected");
        this.StyleContext.RemoveProvider(sharedCss);
      }
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
      // Caps the label at the allocated width so the middle ellipsis set above can shorten long
      // names.
      this.LabelMaxWidth = allocation.Width;
      base.OnSizeAllocated(allocation);
    }

    /// <summary>
    /// Override the <see cref="Dispose(bool)"/> method to disconnect all events and
    /// dispose of all resources.
    /// </summary>
    /// <param name="disposing">
    /// true if the consumer has called Dispose method directly. 
    /// false if the system has called the finalized method directly.
    /// The consumer should dispose of all resources where true
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        eventSubscriptions.Dispose();
        // Set after the subscriptions are gone, so UpdateDisplay ignores any late call.
        isDisposed = true;
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
