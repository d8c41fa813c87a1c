/*
 * Shows a titled grid of toggle buttons, one per item in the view model's ChannelToggleItems, with
 * an optional context-help button beside the title. The constructor first builds the widgets. It
 * then attaches localization, the help-visibility handler and the collection listener, and calls
 * the view model's Invalidate last. Item views come from the view locator and are tracked apart
 * from the fixed widgets. Any change to the collection can therefore dispose and rebuild all items
 * without touching the header.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Label = Gtk.Label;

namespace GarraRio.GTK.Viewports.ViewChannel;

public class DataSourceToggleControl : Grid
{
    private readonly DataSourceToggleViewModelBase _vm;
    private readonly string _titleResourceId;
    /// <summary>
    /// Number of grid columns the items wrap into. It must be positive whenever there are items,
    /// because it is used as a divisor when placing them.
    /// </summary>
    private readonly int _columns;
    private readonly string _contextHelpResourceId;

    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
    /// <summary>
    /// _eventHandlers owns the fixed widgets, providers and subscriptions for the control's whole
    /// life. _viewHandlers owns only the current item views and is cleared on every rebuild.
    /// </summary>
    private readonly CompositeDisposable _eventHandlers = new();
    private readonly CompositeDisposable _viewHandlers = new();
    private Label _label;
    private ContextHelpButton _contextButton;
    private Grid _controlPanel;

    public DataSourceToggleControl(
        DataSourceToggleViewModelBase vm,
        string titleResourceId,
        int columns,
        string contextHelpResourceId = null)
    {
        _vm = vm;
        _titleResourceId = titleResourceId;
        _columns = columns;
        _contextHelpResourceId = contextHelpResourceId;
        Build();
        Localize();
        _vm.Invalidate();
    }

    private void Build()
    {
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;
        MarginBottom = 15;

        _label = new Label
        {
            Valign = Align.Start,
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };
        _eventHandlers.Add(_label);

        // The button starts hidden or shown from the view model's current IsContextHelpVisible,
        // and later changes arrive through Vis. Its message is set only when a help resource id
        // was passed.
        _contextButton = new ContextHelpButton(null, "IconsImages.General_InfoButton_alpha_40x40", "")
        {
            Valign = Align.Start,
            Halign = Align.Start,
            Visible = _vm.IsContextHelpVisible
        };
        _eventHandlers.Add(_contextButton);
        if (!string.IsNullOrEmpty(_contextHelpResourceId))
        {
            _contextButton.UpdateMessageLabel(_contextHelpResourceId);
        }

        var controlBox = new Grid { ColumnSpacing = 5 };
        _eventHandlers.Add(controlBox);
        controlBox.Attach(_label, 0, 0, 1, 1);
        controlBox.Attach(_contextButton, 1, 0, 1, 1);

        _controlPanel = new Grid
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            ColumnHomogeneous = true,
            RowSpacing = 4,
            ColumnSpacing = 4
        };
        _eventHandlers.Add(_controlPanel);

        BuildViewItem();

        Attach(controlBox, 0, 0, 1, 1);
        Attach(_controlPanel, 0, 1, 1, 1);

        Bind();
    }

    private void BuildViewItem()
    {
        // An empty box spanning all _columns columns fixes the column count of the homogeneous
        // grid. Item widths therefore stay the same when there are fewer items than columns.
        _controlPanel.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 
            _columns, 1);
        for (var i = 0; i < _vm.ChannelToggleItems.Count; i++)
        {
            var model = _vm.ChannelToggleItems[i];
            var widget = CreateItem(model);
            // Items fill the grid row by row. With 3 columns, item 4 goes to column 4 % 3 = 1 and
            // row 4 / 3 = 1.
            _controlPanel.Attach(widget, i % _columns, i / _columns, 1, 1);
        }

        _controlPanel.ShowAll();
    }

    private Widget CreateItem(DataSourceToggleItemViewModel vm)
    {
        var widget = _viewLocator.CreateView(vm.GetType(), vm) as Widget;
        _viewHandlers.Add(widget);
        return widget;
    }

    private void Localize()
    {
        _eventHandlers.Add(_label.Localize(_titleResourceId));
        _eventHandlers.Add(_vm.AttachMethodUp<bool>(() => _vm.IsContextHelpVisible, Vis));
        _vm.ChannelToggleItems.CollectionChanged += CollectionChanging;
    }

    private void Bind()
    {
        var cssStylist = new ThemedCssProvider();
        _eventHandlers.Add(cssStylist);
        cssStylist.ThemeWidget(_label);
    }

    private void CollectionChanging(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removes every child, including the spacing box. Clear then disposes the old item views
        // but keeps _viewHandlers usable for the rebuild. The whole grid is rebuilt for every kind
        // of collection change.
        while (_controlPanel.Children.Length != 0)
        {
            _controlPanel.Remove(_controlPanel.Children[0]);
        }
        _viewHandlers.Clear();

        BuildViewItem();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _eventHandlers.Dispose();
            _viewHandlers.Dispose();
            // Unhooks the rebuild handler so that collection changes no longer reach this disposed
            // control.
            _vm.ChannelToggleItems.CollectionChanged -= CollectionChanging;
        }
        base.Dispose(disposing);
    }

    private void Vis(bool v)
    {
        _contextButton.Visible = v;
    }
}
