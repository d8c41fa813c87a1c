/*
 * Draws one data source as a small selectable button whose label follows the view model's Name.
 * Clicks are connected to the view model's Select command through AttachObserver. The IsSelected
 * flag drives SetSelectedCss, which adds or removes a theme provider and the
 * "toggleButtonSelected" class. The provider and all bindings share one CompositeDisposable that
 * Dispose releases.
 */
using GarraRio.GTK.Controls;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using System.Reactive.Disposables;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource
{
  public class SerialDecodingDataSourceItemView : FixedTextButton
  {
    private readonly SerialDecodingDataSourceItemViewModel viewModel;

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Set in Dispose so that a selection notification arriving afterwards does not touch the
    /// StyleContext of a disposed widget.
    /// </summary>
    private bool isDisposed;

    private const string SelectedCssProviderString = @"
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

    private readonly ThemeCssProvider cssProvider = new ThemeCssProvider(SelectedCssProviderString);

    public SerialDecodingDataSourceItemView(SerialDecodingDataSourceItemViewModel vm)
      : base(true, true)
    {
      this.viewModel = vm;

      // The provider is disposed with the bindings, so it must not be used once the view is
      // disposed.
      disposables.Add(cssProvider);

      this.InitializeComponent();
      this.InitializeComponentBindings();

      // Called after the bindings so the current Name and IsSelected values are pushed into the
      // label and style.
      viewModel.Invalidate();
    }

    private void InitializeComponent()
    {
      HeightRequest = 22;
      WidthRequest = 45;
      Ellipsize = Pango.EllipsizeMode.Middle;
    }

    private void InitializeComponentBindings()
    {
      disposables.Add(
        viewModel.AttachMethodUp(
          () => viewModel.IsSelected,
          SetSelectedCss));

      disposables.Add(
        this.AttachPropertyUp(
          viewModel,
          () => this.Label,
          () => viewModel.Name));

      disposables.Add(
        this.AttachObserver(viewModel.Select));
    }

    private void SetSelectedCss(bool isToggled)
    {
      if (isDisposed == true)
      {
        return;
      }

      // The provider is always added at the same priority as the class; GTK's user priority 800
      // lets these rules override the default button theme.
      if (isToggled == true)
      {
        StyleContext.AddProvider(cssProvider, 800);
        StyleContext.AddClass("toggleButtonSelected");
      }
      else
      {
        StyleContext.RemoveClass("toggleButtonSelected");
        StyleContext.RemoveProvider(cssProvider);
      }
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
      // The label limit is set before the base allocation runs and equals the full width; for
      // example, a 45-pixel allocation gives a 45-pixel limit.
      LabelMaxWidth = allocation.Width;

      base.OnSizeAllocated(allocation);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing == true)
      {
        disposables.Dispose();
        // The flag is set only after the bindings are released, and only when disposing managed
        // state.
        isDisposed = true;
      }

      base.Dispose(disposing);
    }
  }
}
