/*
 * Builds the frequency-counting panel for a channel as a GTK grid. It holds a localized title with
 * a context help button, an OFF/ON button pair wired to the view model's Disable and Enable
 * commands, and a ranges sub-view created through the view locator. The constructor builds the
 * widgets first, then attaches the bindings, then calls Invalidate. This order means the bindings
 * are already in place when the view model refreshes. Every widget, binding and theme provider
 * created here goes into one CompositeDisposable, which Dispose(true) releases.
 */
namespace GarraRio.GTK.ChannelOptions;

using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Gtk;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;

/// <summary>
/// Frequency counting view.
/// </summary>
public class ChannelFrequencyCountingView : Grid
{
   private readonly ChannelFrequencyCountingViewModel viewModel;
   private Gtk.Label titleLabel;
   private GarraRioViews.ButtonPanel<ChannelFrequencyCountingViewModel> buttonPanel;
   /// <summary>
   /// Field initializers run before the constructor body, so the locator is already resolved when
   /// InitializeComponents asks it for the ranges view.
   /// </summary>
   private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

   /// <summary>
   /// Initialises a new instance of the <see cref="ChannelFrequencyCountingView"/> class.
   /// </summary>
   public ChannelFrequencyCountingView(ChannelFrequencyCountingViewModel vm)
   {
      this.viewModel = vm;
      this.InitializeComponents();
      this.SetupBindings();
      this.viewModel.Invalidate();
   }

   /// <summary>
   /// Although it is declared after the constructor, this initializer also runs before the
   /// constructor body, so the Add calls in InitializeComponents always find a live collection.
   /// </summary>
   private readonly CompositeDisposable disposables = new CompositeDisposable();

   private void InitializeComponents()
   {
      this.Hexpand = true;
      this.Halign = Align.Fill;
      this.ColumnHomogeneous = true;
      // Sets the starting visibility only; the binding in SetupBindings keeps it in step with
      // IsSupported afterwards.
      this.Visible = this.viewModel.IsSupported;

      // Title and context help button
      HBox titleBox = new HBox();
      this.titleLabel = new Label { Valign = Align.Center };
      ContextHelpButton helpButton = new ContextHelpButton(messageResourceId: this.viewModel.TooltipId, iconResourceId: "IconsImages.General_InfoButton_alpha_40x40", string.Empty);
      // Owned by the view, so the help button is released together with the other widgets in
      // Dispose.
      this.disposables.Add(helpButton);
      helpButton.UpdateMessageLabel(this.viewModel.TooltipId);
      titleBox.PackStart(this.titleLabel, expand: false, fill: false, padding: 0);
      titleBox.PackStart(helpButton, expand: false, fill: false, padding: 8);

      // Buttons
      this.buttonPanel = new GarraRioViews.ButtonPanel<ChannelFrequencyCountingViewModel>(this.viewModel) { Halign = Align.Fill, Hexpand = true, Valign = Align.Start, HeightRequest = 22, MarginTop = 5, ColumnHomogeneous = true };
      this.disposables.Add(this.buttonPanel);
      // OFF button
      this.buttonPanel.CreateButton(this.viewModel.Disable, vm => vm.IsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;
      // ON button
      this.buttonPanel.CreateButton(this.viewModel.Enable, vm => vm.IsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;

      // Selectivity and measurement rate
      Widget rangesView = this.viewModel.RangesViewModel != null
         ? this.viewLocator.CreateView(this.viewModel.RangesViewModel.GetType(), this.viewModel.RangesViewModel) as Widget
         : new EventBox();
      // When RangesViewModel is null, an empty EventBox stands in, so the third grid row is still
      // filled and given the same margin.
      rangesView.MarginTop = 15;
      this.disposables.Add(rangesView);

      //   Title       Context help
      //   0,0         1,0
      this.Attach(titleBox, 0, 0, 3, 1);

      //   Buttons
      //   0,1
      this.Attach(this.buttonPanel, 0, 1, 2, 1);

      //   Ranges
      //   0,2
      this.Attach(child: rangesView, left: 0, top: 2, width: 3, height: 2);

      // Styling
      this.ApplyStyling();
   }

   /// <summary>
   /// Only the title label is themed here; the provider is kept in the disposables for as long as
   /// the view lives.
   /// </summary>
   private void ApplyStyling()
   {
      var csspm = new ThemedCssProvider();
      this.disposables.Add(csspm);

      csspm.ThemeWidget(w: this.titleLabel, cssClass: "velbebex_medium_font_size");
   }

   /// <summary>
   /// Must run after InitializeComponents, because it binds to buttonPanel and titleLabel, which
   /// are null until then.
   /// </summary>
   private void SetupBindings()
   {
      // Show the view only when it is supported.
      this.disposables.Add(this.AttachPropertyUp(this.viewModel, () => this.Visible, () => this.viewModel.IsSupported));

      // Disable the buttons until this is available.
      this.disposables.Add(this.buttonPanel.AttachPropertyUp(this.viewModel, () => this.buttonPanel.Sensitive, () => this.viewModel.IsAvailable));

      // Title of the view.
      this.disposables.Add(this.titleLabel.Localize(key: "Toolbars.ChannelFrequencyCountingLabel"));
   }

   /// <summary>
   /// Managed resources are released only when disposing is true; a finalizer-driven call skips
   /// them and goes straight to the base.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      if (disposing)
      {
         this.disposables.Dispose();
      }

      // Always call base.
      base.Dispose(disposing);
   }
}
