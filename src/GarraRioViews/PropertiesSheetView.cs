/*
 * Builds a side properties sheet as a fixed layout with three stacked areas: a scrollable grid of
 * option panels, a tools panel, and a scrollable progress-bars view. Initialise creates every
 * panel, and creates a child view through the IViewLocator for each item already in the view
 * model's lists. HandleSubscriptions then watches those lists and adds or removes child views as
 * they change. Reallocate divides the available height among the three areas whenever the layout,
 * the grid, the progress bars or the tools rows change size. Child views, scrollers, theming and
 * subscriptions are all gathered in one CompositeDisposable, which Dispose releases.
 */
#pragma warning disable OV9504
namespace GarraRioViews;

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gdk;
using Gtk;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.DemoSignals;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Masks;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.VirtualChannels;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.ProgressBars;
using GarraRio.GTK.Toolbars;
using MathsChannelGroupView = GarraRio.GTK.MathsChannel.MathsChannelGroupView;
using ReferenceWaveformGroupView = GarraRio.GTK.ReferenceWaveforms.ReferenceWaveformGroupView;
using SerialDecoderGroupView = GarraRio.GTK.SerialDecoding.SerialDecoderGroupView;
using DeepMeasureGroupView = GarraRio.GTK.DeepMeasure.DeepMeasureGroupView;
using DigitalPortGroupView = GarraRio.GTK.DigitalChannels.DigitalPortGroupView;
using DigitalGroupView = GarraRio.GTK.DigitalChannels.DigitalGroupView;
using MaskGroupView = GarraRio.GTK.Masks.MaskGroupView;
using ActionGroupView = GarraRio.GTK.Actions.ActionGroupView;
using ViewModel = Velbebex.ViewModels.MainWindow.PropertiesSheetViewModel;

/// <summary>
/// Derives from Gtk Layout so its three areas can be placed at absolute positions with Put and
/// Move; the base constructor receives null for both adjustments.
/// </summary>
internal sealed class PropertiesSheetView : Layout
  {
    #region Private Fields

    //-------------------------------------------------- Private Fields ---------------------------------------------------
    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
    /// <summary>
    /// Set once in the constructor; its lists are the source of the child views and the targets of
    /// the collection subscriptions.
    /// </summary>
    private readonly ViewModel _viewModel;

    /// <summary>
    /// Resolved in Initialise before any child view is created, since every Add method builds its
    /// view through it.
    /// </summary>
    private IViewLocator    _viewLocator;
    /// <summary>
    /// Scroller holding the event box and grid of option panels; Reallocate sets its height
    /// request.
    /// </summary>
    private ThemedSlider    _dataSourceContainer;
    /// <summary>
    /// Second scroller, wrapping the progress-bars view; Reallocate sets its height and moves it to
    /// the bottom of the layout.
    /// </summary>
    private ThemedSlider    _vScrollBar;
    /// <summary>
    /// Created through the view locator; its RowCountChanged event, InternalHeight and
    /// GetDividerOffset all feed Reallocate.
    /// </summary>
    private ToolsPanelView  _toolsPanel;
    private ProgressBarsView _progressBarsView;
    /// <summary>
    /// One-column grid; each panel below sits in its own row, from channels at row 0 to actions at
    /// row 10, and its size changes trigger Reallocate.
    /// </summary>
    private Grid   _mainContent;
    private VBox   _channelPanel;
    private VBox   _signalGeneratorPanel;
    private VBox   _mathsChannelPanel;
    private VBox   _demoSignalsPanel;
    private VBox   _referenceWaveformPanel;
    private VBox   _serialDecodingPanel;
    private VBox   _deepMeasurePanel;
    private VBox   _digitalPanel;
    private VBox   _digitalChannelPanel;
    private VBox   _maskPanel;
    private VBox   _actionPanel;
    /// <summary>
    /// With the three fields below, these keep the inputs of the last Reallocate pass so an
    /// unchanged call returns early; _vScrollHeight stores the progress bars' preferred height, not
    /// the height given to _vScrollBar.
    /// </summary>
    private int    _lastAllocationHeight;
    private int    _dataSourceHeight;
    private int    _toolsHeight;
    private int    _vScrollHeight;


    #endregion

    #region Initialisation
    //--------------------------------- Initialisation -----------------------------

    //************************************************************************
    // Constructors
    public PropertiesSheetView(ViewModel viewModel) : base(null, null)
    {
      _viewModel = viewModel;
      // Sets _toolsPanel, _mainContent and _progressBarsView, the event sources that
      // HandleSubscriptions hooks.
      Initialise();
      DataBind();
      HandleSubscriptions(); // Note this must occur after Initialise().

      // Runs after views and subscriptions exist; ToList takes a copy, so a change to ChannelList
      // during invalidation cannot break the loop, and null entries are skipped.
      _viewModel.ChannelList.ToList().ForEach(x => x?.Invalidate());
    }
    #endregion

    //************************************************************************
    #region Private Methods

    //------------------- Private Methods ------------------

    //************************************************************************
    private void Initialise()
    {

      Name         = nameof(PropertiesSheetView);
      // The 148-wide progress scroller, placed at x 10, fills this width exactly (10 + 148 = 158),
      // and the data scroller's 10 margin plus 138 fits inside it.
      WidthRequest = 158;
      MarginTop    = 0;
      MarginLeft   = 0;
      MarginRight  = 0;
      MarginBottom = 5;
      // Lets the layout take focus, which OnButtonReleaseEvent relies on when it sets HasFocus
      // after a click.
      CanFocus     = true;

      // One provider themes this layout, the event box and the grid; it joins the composite at the
      // end so it lives as long as the view.
      var themedCssProvider = new ThemedCssProvider();
      themedCssProvider.ThemeWidgetTree(this);

      var mainContent = new EventBox();
      themedCssProvider.ThemeWidgetTree(mainContent);

      // Vertical scrolling only, with bars shown on demand.
      _dataSourceContainer = new ThemedSlider(
        hasVerticalScrollBar:   true,
        hasHorizontalScrollBar: false,
        alwaysShowScrollBars:   false,
        verticalAdjustment:     null,
        horizontalAdjustment:   null)
      {
        Name           = "PropertiesSheetViewScrollContainer",
        Halign         = Align.Fill,
        Hexpand        = false,
        Vexpand        = false,
        Valign         = Align.Fill,
        WidthRequest   = 138,
        Margin         = 0,
        MarginTop      = 3,
        MarginLeft     = 10,
        MarginBottom   = 5,
      };
      // Held in the composite so Dispose releases it with everything else.
      _compositeDisposable.Add(_dataSourceContainer);
      _dataSourceContainer.Name = "_scrollContainer";

      // Must be resolved here, before the loops below, because AddChannelOption and AddGroup
      // create every view through it.
      _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

      _mainContent = new Grid();
      _mainContent.Name = "_dataSourceContainer";
      themedCssProvider.ThemeWidgetTree(_mainContent);
      _channelPanel = new VBox()
      {
        Name     = "ChannelPanel",
        Halign   = Align.Fill,
        Hexpand  = true,
        Valign   = Align.Start,
        Vexpand = false,
        Margin   = 0,
      };
      _channelPanel.Name = nameof(_channelPanel);
      // Row 0 holds channel option views; they go through AddChannelOption because AddGroup has no
      // panel for channel view models and would throw.
      _mainContent.Attach(_channelPanel, 0, 0, 1, 1);


      // Null entries are skipped inside AddChannelOption.
      foreach (var channel in _viewModel.ChannelList)
      {
        AddChannelOption(channel);
      }


      _digitalChannelPanel = CreateVBox();
      // Row 1 holds digital port group views.
      _mainContent.Attach(_digitalChannelPanel, 0, 1, 1, 1);

      foreach (var digitalPortGroup in _viewModel.DigitalPortsList)
      {
        AddGroup(digitalPortGroup);
      }

      // Unlike CreateVBox, this panel uses Halign Fill, so its content spans the full width.
      _signalGeneratorPanel = new VBox()
      {
        Halign  = Align.Fill,
        Hexpand = true,
        Valign  = Align.Start,
        Vexpand = false,
        Margin  = 0
      };

      // A single view model rather than a list, so no subscription later adds or removes this
      // view.
      AddSignalGenerator(_viewModel.SignalGeneratorGroupViewModel);

      _mainContent.Attach(_signalGeneratorPanel, 0, 2, 1, 1);

      _demoSignalsPanel = CreateVBox();

      // Demo signals, in row 3, are also a single view model with no list subscription.
      AddDemoSignalsPanel(_viewModel.DemoSignalsGroupViewModel);

      _mainContent.Attach(_demoSignalsPanel, 0, 3, 1, 1);

      // Maths Channels
      _mathsChannelPanel = CreateVBox();
      _mainContent.Attach(_mathsChannelPanel, 0, 4, 1, 1);
      // Each maths entry contributes its VirtualChannelGroupViewModel, so AddGroup routes by the
      // group's type rather than the entry's.
      foreach (var mathsChannel in _viewModel.MathsChannelList)
      {
        AddGroup(mathsChannel.VirtualChannelGroupViewModel);
      }

      _referenceWaveformPanel = CreateVBox();
      _mainContent.Attach(_referenceWaveformPanel, 0, 5, 1, 1);
      // Reference waveforms are added through their group view models in the same way.
      foreach (var referenceWaveformGroup in _viewModel.ReferenceWaveformList)
      {
        AddGroup(referenceWaveformGroup.VirtualChannelGroupViewModel);
      }

      _serialDecodingPanel = CreateVBox();
      _mainContent.Attach(_serialDecodingPanel, 0, 6, 1, 1);

      // Serial decoders, deep measure and digital groups are passed as they are; their own type
      // selects the panel in AddGroup.
      foreach (var serialDecoder in _viewModel.SerialDecoderList)
      {
        AddGroup(serialDecoder);
      }

      _deepMeasurePanel = CreateVBox();
      _mainContent.Attach(_deepMeasurePanel, 0, 7, 1, 1);
      foreach (var deepMeasureGroup in _viewModel.DeepMeasureList)
      {
        AddGroup(deepMeasureGroup);
      }

      _digitalPanel = CreateVBox();
      _mainContent.Attach(_digitalPanel, 0, 8, 1, 1);

      foreach (var digitalGroupItem in _viewModel.DigitalGroupsList)
      {
        AddGroup(digitalGroupItem);
      }

      _maskPanel = CreateVBox();
      _mainContent.Attach(_maskPanel, 0, 9, 1, 1);

      // The actions that exist before the view is built are added after the masks, and later
      // ones arrive through ActionList changes.
      _actionPanel = CreateVBox();
      _mainContent.Attach(_actionPanel, 0, 10, 1, 1);

      // Masks land in row 9 although the action panel was attached first, because the row numbers
      // in Attach fix the order, not the order of these calls.
      foreach (var maskGroup in _viewModel.MaskGroupList)
      {
        AddGroup(maskGroup);
      }

      foreach (var action in _viewModel.ActionList)
      {
        AddGroup(action);
      }

      // The grid sits inside the event box, which sits inside the data scroller.
      mainContent.Add(_mainContent);

      _dataSourceContainer.Add(mainContent);

      // The tools view is picked by the runtime type of its view model; the cast yields null for
      // any other view type, and the settings below are then skipped.
      _toolsPanel = _viewLocator.CreateView(_viewModel.ToolsPanelViewModel.GetType(),
          _viewModel.ToolsPanelViewModel) as ToolsPanelView;

      if (_toolsPanel is not null)
      {
        _toolsPanel.MarginLeft   = 0;
        _toolsPanel.WidthRequest = 138;
        _compositeDisposable.Add(_toolsPanel);
      }

      // Created the same way, then wrapped by _vScrollBar below.
      _progressBarsView =
        _viewLocator.CreateView(_viewModel.ProgressBarsViewModel.GetType(), _viewModel.ProgressBarsViewModel)
          as ProgressBarsView;

      _compositeDisposable.Add(_progressBarsView);

      _vScrollBar = new ThemedSlider(
        hasVerticalScrollBar:   true,
        hasHorizontalScrollBar: false,
        alwaysShowScrollBars:   false,
        verticalAdjustment:     null,
        horizontalAdjustment:   null)
      {
        Halign       = Align.Fill,
        Hexpand      = false,
        Vexpand      = false,
        Valign       = Align.Fill,
        WidthRequest = 148,
        MarginBottom = 5,
        MarginLeft   = 10
      };
      _vScrollBar.Add(_progressBarsView);
      _compositeDisposable.Add(_vScrollBar);

      // All three areas start at the top edge; the first Reallocate moves the tools panel below
      // the data scroller and the progress scroller to the bottom.
      Put(_dataSourceContainer, 0, 0);
      Put(_toolsPanel,           0, 0);
      Put(_vScrollBar,          10, 0);

      _compositeDisposable.Add(themedCssProvider);
    }

    //************************************************************************
    private void DataBind()
    {
      // Ties the view's Visible to the view model's Visible through AttachPropertyUp; holding the
      // returned disposable ends the binding on Dispose.
      _compositeDisposable.Add(this.AttachPropertyUp(_viewModel, () => this.Visible, () => _viewModel.Visible));
    }

    //************************************************************************
    private void HandleSubscriptions()
    {
      // A change in the tools row count changes the tools panel's InternalHeight, which is one of
      // Reallocate's inputs.
      var rowCountChangedSubscription = Observable
        .FromEvent(
          handler =>
          {
            _toolsPanel.RowCountChanged += handler;
          },
          handler =>
          {
            _toolsPanel.RowCountChanged -= handler;
          }).Subscribe(
          _ =>
          {
            Reallocate();
          });

      _compositeDisposable.Add(rowCountChangedSubscription);
      // Disposing each of these observable subscriptions removes its handler from the list again.
      var channelListSubscription = Observable
        .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
          handler =>
          {
            _viewModel.ChannelList.CollectionChanged += handler;
          },
          handler =>
          {
            _viewModel.ChannelList.CollectionChanged -= handler;
          }).Subscribe(
          x => HandleCollectionChanged(x.Sender, x.EventArgs));

      _compositeDisposable.Add(channelListSubscription);

      var referenceWaveformListSubscription = Observable
        .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
          handler =>
          {
            _viewModel.ReferenceWaveformList.CollectionChanged += handler;
          },
          handler =>
          {
            _viewModel.ReferenceWaveformList.CollectionChanged -= handler;
          }).Subscribe(
          x => HandleReferenceWaveformListChanged(x.Sender, x.EventArgs));

      _compositeDisposable.Add(referenceWaveformListSubscription);

      var mathsChannelListSubscription = Observable
        .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
          handler =>
          {
            _viewModel.MathsChannelList.CollectionChanged += handler;
          },
          handler =>
          {
            _viewModel.MathsChannelList.CollectionChanged -= handler;
          }).Subscribe(
          x => HandleMathsChannelListChanged(x.Sender, x.EventArgs));

      _compositeDisposable.Add(mathsChannelListSubscription);

      // Collection Changed subscriptions.
      _viewModel.SerialDecoderList.CollectionChanged      += HandleSerialDecoderAreaChanged;
      // Each += here is paired with a Disposable that runs the matching -=, so disposing the
      // composite leaves no handler on the view model lists.
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.SerialDecoderList.CollectionChanged      -= HandleSerialDecoderAreaChanged));
      _viewModel.DeepMeasureList.CollectionChanged        += HandleDeepMeasureAreaChanged;
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.DeepMeasureList.CollectionChanged -= HandleDeepMeasureAreaChanged));
      _viewModel.DigitalPortsList.CollectionChanged       += HandleDigitalChannelListChanged;
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.DigitalPortsList.CollectionChanged -= HandleDigitalChannelListChanged));
      _viewModel.DigitalGroupsList.CollectionChanged      += HandleDigitalListChanged;
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.DigitalGroupsList.CollectionChanged -= HandleDigitalListChanged));
      _viewModel.MaskGroupList.CollectionChanged          += HandleMaskGroupListChanged;
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.MaskGroupList.CollectionChanged -= HandleMaskGroupListChanged));
      _viewModel.ActionList.CollectionChanged             += HandleActionListChanged;
      _compositeDisposable.Add(Disposable.Create(() => _viewModel.ActionList.CollectionChanged -= HandleActionListChanged));

      // Grid size changes, such as a group view being added or removed, rerun Reallocate with the
      // layout's current allocation.
      _mainContent.SizeAllocated += HandleSizeAllocated;
      _compositeDisposable.Add(Disposable.Create(()=> _mainContent.SizeAllocated -= HandleSizeAllocated));

      // A change in the progress bars' size also feeds into the height split.
      _progressBarsView.SizeAllocated += HandleProgressSizeAllocated;
      _compositeDisposable.Add(Disposable.Create( ()=> _progressBarsView.SizeAllocated -= HandleProgressSizeAllocated));
    }

    //************************************************************************
    private void HandleSizeAllocated(object sender, SizeAllocatedArgs args)
    {
      // Uses this layout's Allocation rather than the grid's, since Reallocate divides the whole
      // sheet's height.
      Reallocate(Allocation);
    }

    //************************************************************************
    private void HandleProgressSizeAllocated(object sender, SizeAllocatedArgs args)
    {
      Reallocate(Allocation);
    }

    //************************************************************************
    private void HandleActionListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _actionPanel);

    //************************************************************************
    private void HandleMaskGroupListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _maskPanel);

    //************************************************************************
    private void HandleDigitalChannelListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _digitalChannelPanel);

    //************************************************************************
    private void HandleDigitalListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _digitalPanel);

    //************************************************************************
    private void AddChannelOption(ChannelOptionsViewModel channelOptionsViewModel)
    {
      // A null here, from the list or from an added item that is not a ChannelOptionsViewModel,
      // adds nothing.
      if (channelOptionsViewModel is null)
      {
        return;
      }

      // Unlike AddGroup, this passes _dataSourceContainer as a third argument to CreateView.
      var control = _viewLocator.CreateView(channelOptionsViewModel.GetType(), channelOptionsViewModel,
        _dataSourceContainer) as Widget;

      // A created view that is not a Widget is dropped.
      if (control is null)
      {
        return;
      }

      control.MarginBottom = 5;
      control.MarginLeft   = 0;
      _compositeDisposable.Add(control);
      // Packed with expand false, so channel views keep their natural height; group views in
      // AddGroup pack with expand true.
      _channelPanel.PackStart(control, false, true, 0);
    }

    //************************************************************************
    private void AddSignalGenerator(SignalGeneratorGroupViewModel viewModel)
    {
      if (viewModel is null)
      {
        return;
      }

      // Created from the runtime type of the view model, like the other child views.
      var control = _viewLocator.CreateView(viewModel.GetType(), viewModel) as Widget;

      if (control is null)
      {
        return;
      }

      control.MarginBottom = 5;
      control.MarginLeft   = 0;
      _compositeDisposable.Add(control);
      // Only one signal generator view is ever added, in Initialise.
      _signalGeneratorPanel.PackStart(control, false, true, 0);
    }

    //************************************************************************
    private void AddDemoSignalsPanel(DemoSignalsGroupViewModel viewModel)
    {
      if (viewModel is null)
      {
        return;
      }

      var control = _viewLocator.CreateView(viewModel.GetType(), viewModel) as Widget;

      if (control is null)
      {
        return;
      }

      control.MarginBottom = 5;
      control.MarginLeft   = 0;
      _compositeDisposable.Add(control);
      // Demo signals likewise receive a single view, added in Initialise.
      _demoSignalsPanel.PackStart(control, false, true, 0);
    }

    //************************************************************************
    private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          // Each added item passes through AddChannelOption; an item that is not a
          // ChannelOptionsViewModel becomes null there and is skipped.
          foreach (var item in e.NewItems!)
          {
            AddChannelOption(item as ChannelOptionsViewModel);
          }

          break;

        case NotifyCollectionChangedAction.Remove:
          break;
        case NotifyCollectionChangedAction.Reset:
          // Reset takes every channel view out of the panel; CompositeDisposable.Remove also
          // disposes each one it held.
          foreach (Widget widget in _channelPanel)
          {
            _channelPanel.Remove(widget);
            _compositeDisposable.Remove(widget);
          }
          break;
        case NotifyCollectionChangedAction.Replace:
          break;
        case NotifyCollectionChangedAction.Move:
          break;
      }
    }

    //************************************************************************
    private VBox CreateVBox() => new()
    {
      Halign  = Align.Start,
      Hexpand = true,
      Valign  = Align.Start,
      Vexpand = false,
      Margin  = 0
    };

    //************************************************************************
    private void AddGroup<T>(T model)
    {
      if (model is null)
      {
        return;
      }

      // The view is chosen by the model's runtime type, not T, so a group passed as object, as
      // AddOrRemoveSubControl does, still gets its own view.
      var control = _viewLocator.CreateView(model.GetType(), model) as Widget;

      if (control is null)
      {
        return;
      }

      control.MarginBottom = 5;
      control.MarginLeft   = 0;
      _compositeDisposable.Add(control);
      // The chain below maps the model type to a panel; the first matching test wins, so a model
      // implementing several of these types goes to the earliest listed.
      VBox targetPanel = null;

      if (model is DigitalPortGroupViewModel)
      {
        targetPanel = _digitalChannelPanel;
      }
      else if (model is IReferenceWaveformGroupViewModel)
      {
        targetPanel = _referenceWaveformPanel;
      }
      else if (model is IMathsChannelGroupViewModel)
      {
        targetPanel = _mathsChannelPanel;
      }
      else if (model is SerialDecoderGroupViewModel)
      {
        targetPanel = _serialDecodingPanel;
      }
      else if (model is DeepMeasureGroupViewModel)
      {
        targetPanel = _deepMeasurePanel;
      }
      else if (model is DigitalGroupViewModel)
      {
        targetPanel = _digitalPanel;
      }
      else if (model is MaskGroupViewModel)
      {
        targetPanel = _maskPanel;
      }
      else if (model is ActionGroupViewModel)
      {
        targetPanel = _actionPanel;
      }

      // Any other type, such as a channel option, signal generator or demo signals view model,
      // throws here; those go through their own Add methods.
      if (targetPanel is null)
      {
        throw new ArgumentOutOfRangeException();
      }

      // Group views pack with expand and fill true.
      targetPanel.PackStart(control, true, true, 0);

      // The newly added view takes focus.
      control.HasFocus = true;
      control.IsFocus  = true;
    }

    //************************************************************************
    private void Reallocate() => Reallocate(Allocation);

    //************************************************************************
    private void HandleDeepMeasureAreaChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _deepMeasurePanel);


    //************************************************************************
    private void HandleMathsChannelListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _mathsChannelPanel);

    //************************************************************************
    private void HandleReferenceWaveformListChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _referenceWaveformPanel);

    //************************************************************************
    private void HandleSerialDecoderAreaChanged(object sender, NotifyCollectionChangedEventArgs e)
      => AddOrRemoveSubControl(e, _serialDecodingPanel);

    //************************************************************************
    private void AddOrRemoveSubControl(NotifyCollectionChangedEventArgs e, VBox targetPanel)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
        {
          foreach (var item in e.NewItems!)
          {
            // An added item may be a group or an options view model that owns one;
            // GetVirtualChannelGroup resolves the group, and when it returns null, as for a mask
            // or action, the item itself is passed, so AddGroup picks the panel by type and
            // targetPanel is not consulted.
            var vm                                       = item as ViewModelBase;
            var virtualChannelGroupViewModelBase         = GetVirtualChannelGroup(vm);
            var virtualChannelGroupViewModelBasePlaceHolder = item;
            AddGroup(virtualChannelGroupViewModelBase ?? virtualChannelGroupViewModelBasePlaceHolder);
          }

          // Runs once per Add batch, after all new views are packed.
          _dataSourceContainer.ScrollToBottom();
          break;
        }

        case NotifyCollectionChangedAction.Remove:
        {
          // Removal ignores targetPanel and searches every channel-indexed panel for a view whose
          // ChannelIndex equals the removed group's; an item with no group keeps index -1.
          foreach (var item in e.OldItems!)
          {
            var index = -1;

            var virtualChannelGroupViewModel = GetVirtualChannelGroup(item as ViewModelBase);

            if (virtualChannelGroupViewModel is not null)
            {
              index = virtualChannelGroupViewModel.ChannelIndex;
            }

            // Removing maths channel index 2 takes out the maths view with ChannelIndex 2, plus
            // any reference, serial, deep measure, digital port or digital view with that index;
            // Cast and SingleOrDefault require each panel to hold only its own view type with
            // unique indexes.
            var foundMathsChannelView = _mathsChannelPanel.AllChildren.Cast<MathsChannelGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundMathsChannelView is not null)
            {
              _mathsChannelPanel.Remove(foundMathsChannelView);
              _compositeDisposable.Remove(foundMathsChannelView);
            }

            var foundReferenceWaveformView = _referenceWaveformPanel.AllChildren.Cast<ReferenceWaveformGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundReferenceWaveformView is not null)
            {
              _referenceWaveformPanel.Remove(foundReferenceWaveformView);
              _compositeDisposable.Remove(foundReferenceWaveformView);
            }

            var foundSerialDecoderView = _serialDecodingPanel.AllChildren.Cast<SerialDecoderGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundSerialDecoderView is not null)
            {
              _serialDecodingPanel.Remove(foundSerialDecoderView);
              _compositeDisposable.Remove(foundSerialDecoderView);
            }

            var foundDeepMeasureView = _deepMeasurePanel.AllChildren.Cast<DeepMeasureGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundDeepMeasureView is not null)
            {
              _deepMeasurePanel.Remove(foundDeepMeasureView);
              _compositeDisposable.Remove(foundDeepMeasureView);
            }

            var foundDigitalPortView = _digitalChannelPanel.AllChildren.Cast<DigitalPortGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundDigitalPortView is not null)
            {
              _digitalChannelPanel.Remove(foundDigitalPortView);
              _compositeDisposable.Remove(foundDigitalPortView);
            }

            var foundDigitalView = _digitalPanel.AllChildren.Cast<DigitalGroupView>()
              .SingleOrDefault(x => x.ChannelIndex == index);

            if (foundDigitalView is not null)
            {
              _digitalPanel.Remove(foundDigitalView);
              _compositeDisposable.Remove(foundDigitalView);
            }

            // Masks and actions have no channel index, so they are matched by MaskName and
            // PanelIdentifier instead.
            if (item is MaskGroupViewModel maskGroupViewModel)
            {
              var foundMaskView = _maskPanel.AllChildren.Cast<MaskGroupView>()
                .SingleOrDefault(x => x.MaskName == maskGroupViewModel.MaskName);

              if (foundMaskView is not null)
              {
                _maskPanel.Remove(foundMaskView);
                _compositeDisposable.Remove(foundMaskView);
              }
            }

            if (item is ActionGroupViewModel actionGroupViewModel)
            {
              var foundActionView = _actionPanel.AllChildren.Cast<ActionGroupView>()
                .SingleOrDefault(x => x.PanelIdentifier == actionGroupViewModel.PanelIdentifier);

              if (foundActionView is not null)
              {
                _actionPanel.Remove(foundActionView);
                _compositeDisposable.Remove(foundActionView);
              }
            }

            // Runs once per removed item, after all panels have been searched for it.
            Reallocate(Allocation);
          }

          break;
        }

        case NotifyCollectionChangedAction.Reset:
        {
          if (targetPanel is null)
          {
            return;
          }

          // Reset empties only the given panel; the composite disposes each widget it removes.
          foreach (Widget widget in targetPanel)
          {
            targetPanel.Remove(widget);
            _compositeDisposable.Remove(widget);
          }

          Reallocate(Allocation);
          break;
        }

        case NotifyCollectionChangedAction.Replace:
          break;
        case NotifyCollectionChangedAction.Move:
          break;
      }
    }
    #endregion

    /// <summary>
    /// Returns the view model itself when it is a group, or the group of a virtual channel options
    /// view model when that group derives from VirtualChannelGroupViewModelBase; otherwise returns
    /// null, including for a null argument.
    /// </summary>
    private IVirtualChannelGroupViewModelBase GetVirtualChannelGroup(ViewModelBase viewModel)
    {
      if (viewModel is IVirtualChannelGroupViewModelBase virtualChannelGroupView)
      {
        return virtualChannelGroupView;
      }

      if (viewModel is IVirtualChannelOptionsViewModel virtualChannelOptionsViewModel &&
          virtualChannelOptionsViewModel.VirtualChannelGroupViewModel is VirtualChannelGroupViewModelBase virtualChannelGroupViewModelBase)
      {
        return virtualChannelGroupViewModelBase;
      }

      return null;
    }

    #region Overrides
    //-------------------------------- Overridden Methods ------------------------------------

    //************************************************************************
    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
      // Takes keyboard focus on any button release inside the layout, then hands the event on.
      HasFocus = true;

      return base.OnButtonReleaseEvent(evnt);
    }

    //************************************************************************
    protected override void OnSizeAllocated(Rectangle allocation)
    {
      // Runs before the base call so the new height requests and positions are already set when
      // Layout allocates its children.
      Reallocate(allocation);

      base.OnSizeAllocated(allocation);
    }

    //************************************************************************
    // Forces size of elements managed by the layout.
    private void Reallocate(Rectangle availableSpace)
    {
      // Only heights are computed here; widths stay as requested in Initialise.
      var height = availableSpace.Height;
      _mainContent.GetPreferredHeight(out var requestedDataSourceHeight, out _);
      var toolsHeight = _toolsPanel.InternalHeight;
      _progressBarsView.GetPreferredHeight(out var requestedScrollHeight, out _);

      // Returns when the layout height and the three requested heights match the last pass;
      // setting height requests below can lead to new size allocations and another call, which
      // this check turns into a no-op.
      if (height == _lastAllocationHeight && _dataSourceHeight == requestedDataSourceHeight
        && _toolsHeight == toolsHeight && _vScrollHeight == requestedScrollHeight)
      {
        return;
      }

      _lastAllocationHeight = height;
      _dataSourceHeight     = requestedDataSourceHeight;
      _toolsHeight          = toolsHeight;
      _vScrollHeight        = requestedScrollHeight;

      // Example with height 600, grid wanting 300, tools 150, divider offset 10 and progress bars
      // wanting 200: 600-300-150-10-6 = 134, so the progress scroller gets 134; the data scroller
      // may then have 600-70-134-3 = 393 and takes its 300; the tools panel may have 600-300-134-6
      // = 160 and takes its 150.
      var dataSourceMaxHeight = height - requestedDataSourceHeight - toolsHeight - _toolsPanel.GetDividerOffset - 6;
      // The progress scroller gets its full request when room remains, and otherwise what is left,
      // but never less than min(request, 100); a request of 250 with 40 left gives 100, and a
      // request of 60 gives 60.
      var vScrollHeight       = Math.Min(requestedScrollHeight, Math.Max(dataSourceMaxHeight, Math.Min(requestedScrollHeight, 100)));
      // Reserves 70 pixels, the progress scroller and a 3-pixel gap; the data scroller is capped
      // to what remains.
      dataSourceMaxHeight = height - 70 - vScrollHeight - 3;
      var dataSourceHeight = Math.Min(dataSourceMaxHeight, requestedDataSourceHeight);
      dataSourceMaxHeight = height - dataSourceHeight - vScrollHeight - 6;
      // The tools panel takes what is left after both scrollers and 6 pixels of gaps, capped at
      // its own height.
      var toolsPanelHeight = Math.Min(dataSourceMaxHeight, toolsHeight);


      _dataSourceContainer.HeightRequest = dataSourceHeight;
      _toolsPanel.HeightRequest          = toolsPanelHeight;
      _vScrollBar.HeightRequest          = vScrollHeight;

      // Places the tools panel 3 pixels below the data scroller at x 10, and the progress scroller
      // 3 pixels above the bottom edge at x 0; in the example these are y 303 and y 463.
      Move(_toolsPanel, 10, dataSourceHeight + 3);
      Move(_vScrollBar, 0,  height - 3 - vScrollHeight);
    }

    //************************************************************************
    protected override void OnShown()
    {
      // Shown triggers a refresh of the view model, which may raise collection changes that the
      // handlers pick up. The base call comes first: it marks the view visible, so the Visible
      // binding that the refresh re-applies does not show the view a second time.
      base.OnShown();
      _viewModel?.Invalidate();
    }

    //************************************************************************
    protected override void Dispose(bool freeManagedRes)
    {
      if (freeManagedRes)
      {
        // Only on managed disposal; this disposes every held child view, scroller and theming
        // provider, and runs every unsubscribe action.
        _compositeDisposable.Dispose();
      }

      // The base Dispose runs in both cases, after the composite.
      base.Dispose(freeManagedRes);
    }
    #endregion
  }
