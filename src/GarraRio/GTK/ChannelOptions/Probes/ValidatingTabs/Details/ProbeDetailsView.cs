/*
 * Builds a vertical panel with a label and a fixed-width entry for a probe's name, followed by a
 * child view that the view locator creates for the view model's units view model. The constructor
 * creates the widgets, themes them, attaches bindings and only then calls Invalidate on the view
 * model. The entry's text is bound to Name, and IsNameValid switches the entry between the valid
 * and invalid CSS classes. Subscriptions, the child view and the Shown handler are collected in
 * one CompositeDisposable, which is released when the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using GarraRio.GTK.Controls;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Details;

public class ProbeDetailsView : VBox
{
    private readonly ProbeDetailsViewModel _viewModel;
    private Label channelNameLabel;
    private Entry channelNameEntry;
    /// <summary>
    /// The width of the name textbox control
    /// </summary>
    /// <remarks>
    /// This value is then used by the probe scaling view for sizing of their textbox entries.
    /// </remarks>
    public const int ChannelNameTextBoxWidth = 216;

    #region Css Constants
    private const string CssProbeDetailsViewStyles = 
        @"
        @define-color entry_border_error {{TextBoxErrorBorderColor}};
        @define-color entry_border_valid {{TextBoxEnabledBorderColor}};

        .invalid {
          border: 1px solid @entry_border_error;
          font-size: {{$mediumFont}};
        }

        .valid {
          border: 1px solid @entry_border_valid;
          font-size: {{$mediumFont}};
          padding: 1
        }

        .name_entry {
          color: {{TextBoxFontColor}};
        }";

    #endregion
    
    /// <summary>
    /// The view locator is used to present other columns of information for this view.
    /// </summary>
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Holds the bindings, the child widget and the Shown unsubscription; it is released in Dispose
    /// only on the disposing path.
    /// </summary>
    private readonly CompositeDisposable _disposables = new ();

    public ProbeDetailsView(ProbeDetailsViewModel viewModel)
    {
        _viewModel = viewModel;
        SetupUi();
        _viewModel.Invalidate();
        base.Shown += OnShown;
        _disposables.AddDisposeAction(() => base.Shown -= OnShown);
    } //ProbeDetailsView

    private void OnShown(object? sender, EventArgs e)
    {
        // Focuses the entry and puts the caret at the end with an empty selection: with text
        // "Probe1" the length is 6, so SelectRegion(6, 6) selects nothing and leaves the cursor
        // after the last character.
        channelNameEntry.IsFocus = true;
        var length = channelNameEntry.Text.Length;
        channelNameEntry.SelectRegion(length,length);
    }//OnShown

    private void SetupUi()
    {
        // The widgets must exist before styling and bindings refer to them.
        SetupUiComponents();
        // Runs after the label and entry are added, so the units view is placed below them in the
        // VBox.
        SetupViewModelUi();
        SetupCssProvider();
        SetupBindings();
    } //SetupUi

    private void SetupUiComponents()
    {
        MarginLeft = 10;
        MarginTop = 7;
        channelNameLabel = new Label
                               {
                                   HeightRequest = 15,
                                   Halign = Align.Start,
                                   MarginBottom = 3,
                               };
        Add(channelNameLabel);
        
        channelNameEntry = new NoClickThroughEntry
        {

                               Halign = Align.Start,
                               WidthRequest = ChannelNameTextBoxWidth,
                               HeightRequest = 22
                           };
        Add(channelNameEntry);
    }//SetupUiComponents

    private void SetupViewModelUi()
    {
        // The locator chooses the view from the runtime type of the units view model.
        var unitDetailsView = _viewLocator.CreateView(_viewModel.ProbeDetailsUnitsViewModel.GetType(), _viewModel.ProbeDetailsUnitsViewModel) as Widget;
        _disposables.Add(unitDetailsView);
        Add(unitDetailsView);
    } //SetupViewModelUi

    private void SetupCssProvider()
    {
        var cssApplier = new ThemeCssProvider(CssProbeDetailsViewStyles, null);
        cssApplier.ThemeWidget(channelNameLabel, "velbebex_medium_font_size", false);
        // The entry gets both the medium font class and name_entry, which sets its text colour
        // from the style sheet above.
        cssApplier.ThemeWidget(channelNameEntry, 
                               new[] { "velbebex_medium_font_size", "name_entry" },
                               false);
    } //SetupCssProvider

    private void SetupBindings()
    {
        _disposables.Add(channelNameLabel.Localize("Probes.ProbeName"));

        // Subscribing adds a handler to the entry's Changed event, and disposing the subscription
        // removes it again.
        var changeNameTextboxObservable = Observable.FromEventPattern<EventHandler, EventArgs>(
        h => channelNameEntry.Changed += h,
              h => channelNameEntry.Changed -= h
          );

        // Links the entry's Text to the view model's Name, using the Changed events as the signal
        // that the text has changed.
        _disposables.Add(
            channelNameEntry.AttachProperty(
                _viewModel,
                () => channelNameEntry.Text,
                changeNameTextboxObservable,
                () => _viewModel.Name)
        );
       
        // Calls UpdateNameWidgetValidationState with each IsNameValid value so the border follows
        // validation.
        _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsNameValid, UpdateNameWidgetValidationState));
        
    } //SetupBindings
    #region Update Events
    /// <summary>
    /// Keeps at most one of the two classes on the entry by removing the opposite class before
    /// adding. For example, going from invalid to valid swaps the error border colour for the
    /// enabled border colour.
    /// </summary>
    private void UpdateNameWidgetValidationState(bool isValid)
    {
        if(isValid)
        {
            if (channelNameEntry.StyleContext.HasClass("invalid"))
            {
                channelNameEntry.StyleContext.RemoveClass("invalid");
            } //if

            channelNameEntry.StyleContext.AddClass("valid");
        } //if
        else
        {
            if (channelNameEntry.StyleContext.HasClass("valid"))
            {
                channelNameEntry.StyleContext.RemoveClass("valid");
            }//if

            channelNameEntry.StyleContext.AddClass("invalid");
        }//else                
    }//UpdateNameWidgetValidationState

    #endregion
    /// <summary>
    /// Provides the disposal of the view
    /// </summary>
    /// <param name="disposing">Used to indicate wheather to dispose of the view or not</param>
    protected override void Dispose(bool disposing)
    {
        // When disposing is false, the managed disposables are left alone and only the base
        // disposal runs.
        if (disposing)
        {
            _disposables.Dispose();
        } //if

        base.Dispose(disposing);
    }//Dispose
}//ProbeDetailsView
