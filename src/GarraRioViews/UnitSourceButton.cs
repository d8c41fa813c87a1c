using System.Reactive.Disposables;
using Gdk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using GarraRio.GTK.Controls;

namespace GarraRioViews;

/// <summary>
/// This class provides the user interface with which to be displayed while editing the unit source for a probe
/// </summary>
internal sealed class UnitSourceButton
    : FixedTextButton
{
    #region Fields and Properties
    /// <summary>
    /// The viewmodel to use in this class
    /// </summary>
    private readonly UnitSourceItemViewModel unitSourceItemViewModel;

    /// <summary>
    /// Provides access to the underlying disposable
    /// </summary>
    private readonly CompositeDisposable disposable =
        [];
    /// <summary>
    /// Style provider created and saved for later when needed.
    /// </summary>
    private ThemeCssProvider? cssProvider;
    #endregion
    /// <param name="viewModel">The viewmodel to use in this classs</param>
    public UnitSourceButton(UnitSourceItemViewModel viewModel)
        : base(viewModel.Name, true, true)
    {
        this.unitSourceItemViewModel = viewModel;
        SetupUi();
        // Invalidate comes after SetupBindings so the current name and selection reach the button
        // right away.
        this.unitSourceItemViewModel.Invalidate();
    } //UnitSourceButton


    #region Ui setup
    /// <summary>
    /// Helper method ot setup the ui for this class
    /// </summary>
    private void SetupUi()
    {
        SetupSize();
        SetupStyling();
        SetupBindings();
    } //SetupUi

    /// <summary>
    /// Helper method to setup the size of this class
    /// </summary>
    private void SetupSize()
    {
        WidthRequest = 68;
        HeightRequest = 22;
    } //SetupSize

    /// <summary>
    /// Helper method to setup the class' CSS
    /// </summary>
    private void SetupStyling()
    {
        // The provider is only created here. It is attached to the button in OnSelectedChanged,
        // when the button becomes selected.
        cssProvider = new ThemeCssProvider(
            @"
    @define-color unit_source_button_fg_selected {{ButtonSelectedForegroundColor}};
    @define-color unit_source_button_bg_selected {{ButtonSelectedBackgroundColor}};
    @define-color unit_source_button_border_selected {{ButtonNormalBorderColor}};

    @define-color unit_source_button_fg_hover {{ButtonHoverForegroundColor}};
    @define-color unit_source_button_bg_hover {{ButtonHoverBackgroundColor}};

    @define-color unit_source_button_fg_pressed {{ButtonPressedForegroundColor}};
    @define-color unit_source_button_bg_pressed {{ButtonPressedBackgroundColor}};

    .toggleButtonSelected {
      background-color: @unit_source_button_bg_selected;
      color: @unit_source_button_fg_selected;
      border-radius: {{$normalCornerRadius}};
      border: 1px solid @unit_source_button_border_selected;
    }

    .toggleButtonSelected:hover {
      background-color: @unit_source_button_bg_hover;
      color: @unit_source_button_fg_hover;
    }

    .toggleButtonSelected:active {
      background-color: @unit_source_button_bg_pressed;
      color: @unit_source_button_fg_pressed;
    }", null);
        disposable.Add(cssProvider);
    } //SetupStyling

    /// <summary>
    /// Helper method to setup the bindings for this view
    /// </summary>
    private void SetupBindings()
    {
        // The button label follows the view model Name, which is also used as the initial text in
        // the base constructor.
        disposable.Add(this.AttachPropertyUp(unitSourceItemViewModel, () => Label, () => unitSourceItemViewModel.Name));
        // Clicking the button runs the view model Select action.
        disposable.Add(this.AttachObserver(unitSourceItemViewModel.Select));
        disposable.Add(this.AttachMethodUp<bool>(unitSourceItemViewModel, () => unitSourceItemViewModel.IsSelected, OnSelectedChanged));
    } //SetupBindings
    #endregion
    #region Update Unit  Source State Events
    protected void OnSelectedChanged(bool isSelected)
    {
        if (isSelected)
        {
            if (!StyleContext.HasClass("toggleButtonSelected"))
            {
                // The provider is added together with the class and removed together with it, so
                // the selected style only applies while the button is selected. The HasClass guard
                // stops the same provider being added twice. 800 is the style priority.
                StyleContext.AddProvider(cssProvider, 800);
                StyleContext.AddClass("toggleButtonSelected");                
            } //if
        }
        else
        {
            if (StyleContext.HasClass("toggleButtonSelected"))
            {
                // The class is removed first and then the provider, which undoes the two steps in
                // reverse.
                StyleContext.RemoveClass("toggleButtonSelected");
                StyleContext.RemoveProvider(cssProvider);
            } //if
        }
    } //OnSelectedChanged
    #endregion
    /// <summary>
    /// Provides the disposal of the underlying object
    /// </summary>
    /// <param name="disposing">Used to indicate wheather to dispose or not</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposable.Dispose();
        } //if
        base.Dispose(disposing);
    }//Dispose
}//UnitSourceButton
