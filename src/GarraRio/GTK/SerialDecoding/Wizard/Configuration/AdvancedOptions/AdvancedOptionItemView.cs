/*
 * Draws one advanced option as a fixed-text button whose label comes from the view model's Value
 * and whose click runs the view model's Select command. The view model's IsSelected flag is bound
 * to SetSelectedCss, which adds or removes a theme provider and the "buttonSelected" class to
 * switch the selected look. The click handler and the binding both go into one
 * CompositeDisposable, so disposing the view detaches them together.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;
using System;
using GarraRio.GTK.Helpers.Definitions;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
  public class AdvancedOptionItemView : FixedTextButton
  {
    private readonly AdvancedOptionItemViewModel viewModel;

    private readonly ThemeCssProvider cssProvider;

    /// <summary>
    /// Class names used here must match the ones SetSelectedCss adds and checks; the hover and
    /// active rules apply only while the button carries the selected class.
    /// </summary>
    private const string SelectedCssProviderString = @"
    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
    @define-color cti_border_selected {{ButtonNormalBorderColor}};

    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};
    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};

    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};
    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};

    .buttonSelected {
      background-color: @cti_bg_selected;
      color: @cti_fg_selected;
      border-radius: {{$normalCornerRadius}};
      border: 1px solid @cti_border_selected;
    }

    .buttonSelected:hover {
      background-color: @cti_bg_hover;
      color: @cti_fg_hover;
    }

    .buttonSelected:active {
      background-color: @cti_bg_pressed;
      color: @cti_fg_pressed;
    }
";

    /// <summary>
    /// Holds the click-handler removal and the IsSelected binding so that Dispose can release both.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public AdvancedOptionItemView(AdvancedOptionItemViewModel vm)
      : base(true, true)
    {
      this.viewModel = vm;
      this.cssProvider = new ThemeCssProvider(SelectedCssProviderString);

      // Font limits are set before the bindings so the localized label is laid out within them.
      this.InitializeComponent();
      this.InitializeComponentBindings();

      // Runs after the bindings are attached so that any notifications it raises reach
      // SetSelectedCss and set the initial style.
      viewModel.Invalidate();
    }

    private void InitializeComponent()
    {
      this.MaxFontSize = FontSizeVariables.MediumFontSize;
      this.MinFontSize = FontSizeVariables.ExtraSmallFontSize;
    }

    private void InitializeComponentBindings()
    {
      // The label is fixed at construction from the current Value and is not bound, so later
      // changes to Value do not update it.
      this.Localize(viewModel.Value.ToResourceString(3, false));

      this.Clicked += HandleSelectButtonClick;

      // The handler is removed through the disposable so it is detached together with the binding
      // when the view is disposed.
      disposables.Add(Disposable.Create(() =>
      {
        this.Clicked -= HandleSelectButtonClick;
      }));

      disposables.Add(
        this.viewModel.AttachMethodUp(
          () => this.viewModel.IsSelected,
          SetSelectedCss));
    }

    private void HandleSelectButtonClick(object sender, EventArgs e)
    {
      viewModel.Select.Execute(null);
    }

    private void SetSelectedCss(bool selected)
    {
      if (selected == true)
      {
        // The HasClass check keeps repeated true notifications from adding the same provider a
        // second time.
        if (!this.StyleContext.HasClass("buttonSelected"))
        {
          // Priority 800 is GTK's user priority, which sits above application-level providers
          // (600), so these rules win over the default button theme.
          this.StyleContext.AddProvider(cssProvider, 800);
          this.StyleContext.AddClass("buttonSelected");
        }
      }
      else
      {
        if (StyleContext.HasClass("buttonSelected"))
        {
          StyleContext.RemoveClass("buttonSelected");
          StyleContext.RemoveProvider(cssProvider);
        }
      }
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
      base.OnSizeAllocated(allocation);
      // Leaves a 4-pixel margin inside the button; for example, a 100-pixel allocation gives a
      // 96-pixel label limit.
      this.LabelMaxWidth = this.AllocatedWidth - 4;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing == true)
      {
        this.disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
