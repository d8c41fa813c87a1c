/*
 * Hosts the channel label rows inside a themed slider and asks the view model to resize the panel
 * to fit the current channel count. Height(n) gives a fixed top and bottom margin plus 26 pixels
 * per row. That height is clamped between room for one row and room for eight. On each size
 * allocation the clamped height becomes a ratio of the allocated height, which is sent through
 * RatioChangeRequest.
 */
using System;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Align = Gtk.Align;
using Box = Gtk.Box;
using PosType = Gtk.PositionType;
using SizeAllocatedHandler = Gtk.SizeAllocatedHandler;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions
{
   /// <summary>
  /// ViewportMemberView for the ChannelSelection tab.
  /// </summary>
  public class ChannelLabelsViewportMemberView : Grid
  {
    public ChannelLabelsViewportMemberView(ChannelLabelsViewportMemberViewModel viewModel)
    {
      _viewModel = viewModel;
      // Height(8) = 35 + 8×26 + 22 = 265 and Height(1) = 35 + 26 + 22 = 83; the field initializers
      // for the margins and row height run before this body, so these calls use their values.
      _maximumChannelHeightPixels   = Height(MaximumChannelsToShowWithoutScrolling);
      _minimumChannelHeightPixels = Height(MinimumChannelsToShowWithoutCollapsing);
      // Starts at 1.0, the value the single-channel check compares against before any ratio has
      // been accepted.
      _ratioToApply = 1.0;

      SetupComponents();
      SetupBindings();
      ShowAll();
    }

    private void SetupComponents()
    {
      var slider = new ThemedSlider(true, true, false){
        MarginTop = 25,
        MarginLeft = 9,
        MarginRight = 9,
        Halign = Align.Fill,
        Valign = Align.Fill
      };
      _visualDisposable.Add(slider);
      
      ChannelLabelsView channelLabelsView = new ChannelLabelsView(_viewModel.ChannelsCollection){
        Halign = Align.Fill,
        Valign = Align.Start,
        MarginLeft = 9
      };
      _visualDisposable.Add(channelLabelsView);

      slider.Add(channelLabelsView);

      Attach(slider, 0, 0, 2, 1);

      // The handler is removed through the disposer, so it stops firing once the view is disposed.
      SizeAllocated += OnSizeAllocated;
      _visualDisposable.Add(
        Disposable.Create(
          () => SizeAllocated -= OnSizeAllocated)
      );
    }

    /// <summary>
    /// Handle the resizing of the lower info tray (ChannelLabelsView).
    /// </summary>
    /// <param name="o"></param>
    /// <param name="args"></param>
    private void OnSizeAllocated(object o, EventArgs args) 
    {
      var channelCount = _viewModel.ChannelsCollection.Count;
      // With no channels there is nothing to fit, so no ratio is requested.
      if (channelCount < 1) 
        return;

      var desiredHeight = Height(channelCount);
      // For example, 3 channels give Height(3) = 35 + 78 + 22 = 135, which lies inside 83 to 265;
      // 12 channels would give 369, clamped down to 265.
      var proposedChannelViewportHeight = Math.Max(Math.Min(_maximumChannelHeightPixels, desiredHeight), _minimumChannelHeightPixels);
      if (proposedChannelViewportHeight == AllocatedHeight)
        return;
      // For example, a target of 135 with 270 pixels allocated gives a ratio of 0.5.
      var proposedRatio = proposedChannelViewportHeight / (double)AllocatedHeight;
      
      if (channelCount == 1)
      {
        // With one channel, a new ratio is accepted only if it differs from the last accepted one
        // by more than 0.05; smaller shifts are ignored.
        if (Math.Abs(_ratioToApply - proposedRatio) > maximumChannelsToGoFromCollapsedState)
        {
          AcceptProposedRatio(proposedRatio);   
        }
      }
      else
      {
        AcceptProposedRatio(proposedRatio);
      }
    }

    private void AcceptProposedRatio(double proposedRatio)
    {
      // Sends the request and records the ratio for the next single-channel comparison.
      _viewModel.RatioChangeRequest.Execute(proposedRatio);
      _ratioToApply = proposedRatio;
    }

    private int Height(int numberOfChannels)
      => _channelTopMarginHeightPixels + 
          numberOfChannels * _channelRowHeightPixels +
         _channelBottomMarginHeightPixels;


    private void SetupBindings()
    {
      var cssProvider = new ThemeCssProvider(BackgroundCSSTemplate, null);
      // The background colour comes from the themed OptionPanelBackgroundColor placeholder in the
      // template.
      cssProvider.ThemeWidget(this, "background");
      _visualDisposable.Add(cssProvider);
    }

    // This control used to be a viewport, so we need to clear out our stuff now.
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        _visualDisposable.Dispose();
      base.Dispose(disposing);
    }

    #region Members

    private readonly ChannelLabelsViewportMemberViewModel _viewModel;

    private const int MaximumChannelsToShowWithoutScrolling = 8;
    private const int MinimumChannelsToShowWithoutCollapsing = 1;
    /// <summary>
    /// A difference between two ratios, not a pixel or channel count, and it is used only in the
    /// single-channel case.
    /// </summary>
    private const double maximumChannelsToGoFromCollapsedState = 0.05;
    private readonly int _maximumChannelHeightPixels;
    private readonly int _minimumChannelHeightPixels;
    private readonly int _channelTopMarginHeightPixels = 35;
    private readonly int _channelRowHeightPixels = 26;
    private readonly int _channelBottomMarginHeightPixels = 22; // hacky extra space down there
    
    private double _ratioToApply;

    private readonly CompositeDisposable _visualDisposable = new();
    #endregion

    #region UI Templates

    private const string BackgroundCSSTemplate = """
      
      .background {
        background-color: {{OptionPanelBackgroundColor}};
      }

      """;
    
    #endregion
  }
}
