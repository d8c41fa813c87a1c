/*
 * A toolbar item that hosts the view the view locator creates for the view model's
 * ChannelGroupViewModel. It hands that view the slider container it scrolls within and sets a
 * fixed height. With no group view model, the item is left without a child.
 */
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using static System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.ChannelOptions
{
  public class ChannelOptionsView : ToolItem
  {
    private readonly ChannelOptionsViewModel _viewModel;
    /// <summary>
    /// Resolved from the default IoC container when the field is initialized, before the
    /// constructor body runs.
    /// </summary>
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private ChannelGroupView _channelGroupView;
    private readonly ThemedSlider _scrolledParentContainer;
    private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new();

    public ChannelOptionsView(ChannelOptionsViewModel vm, ThemedSlider scrolledParentContainer)
    {
      _viewModel = vm;
      _scrolledParentContainer = scrolledParentContainer;

      SetupViewComponents();

      _viewModel.Invalidate();
    }
    private void SetupViewComponents()
    {
      // Returning early leaves Child unset and HeightRequest unchanged.
      if (_viewModel.ChannelGroupViewModel == null)
        return;

      // If the located view is not a ChannelGroupView, the cast gives null and Child is then set
      // to null.
      _channelGroupView = _viewLocator.CreateView(_viewModel.ChannelGroupViewModel.GetType(), new object[] { _viewModel.ChannelGroupViewModel }) as ChannelGroupView;
      if (_channelGroupView != null)
      {
        _channelGroupView.ScrolledParentContainer = _scrolledParentContainer;
        _disposables.Add(_channelGroupView);
      }

      Child = _channelGroupView;
      ShowAll();

      // The height is fixed to the standard up/down group height.
      HeightRequest = UpDownGroupDimensions.NormalHeight;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
