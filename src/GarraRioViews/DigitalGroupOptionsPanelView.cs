/*
 * Builds the options panel for a digital group as a tab tray with two tabs, channels and display,
 * each holding the view created for the matching child view model. Initialise must run before
 * Bind, because Bind subscribes to the tray's TabSelected event. The matching unsubscribe is
 * registered as a disposable, so disposing the panel detaches the handler. A selected tab is
 * reported to the view model by its position in the tray, and the group's ChannelName is mirrored
 * into the panel's ContentText.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.OptionsPanel;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRioViews;

/// <summary>View for the Digital ports option panel.</summary>
internal sealed class DigitalGroupOptionsPanelView : OptionsPanelViewBase<DigitalGroupOptionsPanelViewModel>
{
    #region Fields

    private readonly DigitalGroupOptionsPanelViewModel _digitalGroupOptionsPanelViewModel;

    private readonly CompositeDisposable _disposable = new ();

    private readonly Localizer _localiser = VelbebexIoC.Default.Resolve<Localizer>();

    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
    private OptionsPanelTabTray _channelTabbedView;

    #endregion

    #region Constructors

    /// <summary>Public constructor for the DigitalGroupOptionsPanelView class.</summary>
    public DigitalGroupOptionsPanelView(DigitalGroupOptionsPanelViewModel viewModel)
        : base(viewModel, false)
    {
        _digitalGroupOptionsPanelViewModel = viewModel;

        Initialise();

        Bind();

        _digitalGroupOptionsPanelViewModel.Invalidate();
    }

    #endregion

    #region Private Methods

    [MemberNotNull(nameof(_channelTabbedView))]
    private void Initialise()
    {
        // The title is looked up once from the localizer and is not rebound later.
        Title = _localiser.GetString("DigitalPorts.DigitalGroupTitle");

        Widget channelsView = _viewLocator.CreateView(_digitalGroupOptionsPanelViewModel.ChannelTabViewModel.GetType(), _digitalGroupOptionsPanelViewModel.ChannelTabViewModel) as Widget;
        _disposable.Add(channelsView);

        Widget displayView = _viewLocator.CreateView(_digitalGroupOptionsPanelViewModel.DisplayTabViewModel.GetType(), _digitalGroupOptionsPanelViewModel.DisplayTabViewModel) as Widget;
        _disposable.Add(displayView);

        // WidthRequest copies the panel's own width request as it is at this point in
        // construction.
        _channelTabbedView = new OptionsPanelTabTray((string)null)
                             {
                                 WidthRequest = WidthRequest,
                             };

        _disposable.Add(_channelTabbedView);

        // The order of the AddTab calls fixes the indexes that OnTabClicked relies on: channels is
        // 0 and display is 1.
        _channelTabbedView.AddTab("SerialDecoding.Channels", "IconsImages.MSOGroup_Channels_152x72", channelsView, true);
        _channelTabbedView.AddTab("Toolbars.ChannelDisplayTabOptionLabel", "IconsImages.MSOGroup_Display_152x72", displayView, true);

        SetContent(_channelTabbedView);
    }

    private void UpdateChannelNameInView(string newValue)
    {
        // ContentText is only assigned when the name has actually changed.
        if (newValue != ContentText)
        {
            ContentText = newValue;
        }
    }

    [MemberNotNull(nameof(_channelTabbedView))]
    private void Bind()
    {
        _channelTabbedView.TabSelected += OnTabClicked;

        // Unbind is wrapped as a disposable, so disposing _disposable also removes the TabSelected
        // handler added just above.
        _disposable.Add(Disposable.Create(Unbind));

        _disposable.Add(_digitalGroupOptionsPanelViewModel.AttachMethodUp(() => _digitalGroupOptionsPanelViewModel.ChannelName, UpdateChannelNameInView));
    }

    /// <summary>
    /// Maps the clicked button's position in Tabs to the key passed to TabSelected: 0 sends the
    /// channel tab key and 1 the display tab key. Any other index runs nothing.
    /// </summary>
    private void OnTabClicked(OptionsPanelTabButton channelTabButton)
    {
        if (_channelTabbedView == null)
        {
            return;
        }
        switch (_channelTabbedView.Tabs.IndexOf(channelTabButton))
        {
            case 0:
                _digitalGroupOptionsPanelViewModel.TabSelected.Execute("DigitalGroupOptionsPanelChannelTab");
                break;
            case 1:
                _digitalGroupOptionsPanelViewModel.TabSelected.Execute("DigitalGroupOptionsPanelDisplayTab");
                break;
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    private void Unbind()
    {
        _channelTabbedView.TabSelected -= OnTabClicked;
    }

    #endregion
}
