/*
 * A vertical box with a header button that collapses or expands a grid of child views, one per
 * view-model, laid out in a fixed number of columns. The constructor stores its arguments, builds
 * the header, grid and children, wires the click, Shown and culture-change handlers, and then
 * applies the expanded state. That order matters because the handlers and ApplyCurrentSettings use
 * widgets that InitUI creates. Child views come from the view locator and are tracked in
 * _childViews and ChildViewDisposable, so they can later be added, removed or cleared. The header
 * label combines an arrow for the current state with the localized label, and it is refreshed on
 * the main thread whenever the culture changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Globalization;

namespace GarraRio.GTK.Controls;

public class SubViewExpander : VBox
{
    private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();
    private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
    private const string LowerArrow = "▼";
    private const string RaiseArrow = "△";
    private bool _expanded;
    private readonly string _infoResourceStringId;
    private readonly string _labelStringId;
    private CompositeDisposable Disposable = new CompositeDisposable();
    private CompositeDisposable ChildViewDisposable = new CompositeDisposable();
    private Grid _subViewContainer;
    private HBox _header;
    private Button _expandButton;
    private ContextHelpButton _contextHelpButton;
    private readonly int _columnCount;
    /// <summary>
    /// Maps each view-model to its created view. Dictionary.Add throws if the same view-model is
    /// added twice.
    /// </summary>
    private readonly Dictionary<ViewModelBase, Widget> _childViews = new Dictionary<ViewModelBase, Widget>();
    private uint _columnSpacing;
    /// <summary>
    /// Extra arguments passed to every child view's constructor after its view-model.
    /// </summary>
    private readonly object[] _childViewArguments;
    private ThemeCssProvider _expanderButtonThemedStyle;

    public SubViewExpander(ViewModelBase childViewModel, string labelResourceString)
        : this(new[] { childViewModel }, labelResourceString)
    {
    }

    public SubViewExpander(IEnumerable<ViewModelBase> groupedViewModels, string labelResourceString,
        string infoResourceStringId)
        : this(groupedViewModels, labelResourceString, columnCount: 1, true, infoResourceStringId)
    {}

    /// <summary>
    /// This overload passes an empty info id, so no context help button is created.
    /// </summary>
    public SubViewExpander(IEnumerable<ViewModelBase> groupedViewModels, string labelResourceString,
        bool initiallyExpanded, params object[] childViewArguments)
            : this(groupedViewModels, labelResourceString, columnCount: 1, initiallyExpanded,"",childViewArguments)
    {}

    public SubViewExpander(IEnumerable<ViewModelBase> groupedViewModels, string labelResourceString, int columnCount = 1,
        bool initiallyExpanded = true, string infoResourceStringId = "", params object[] childViewArguments)
    {
        _labelStringId = labelResourceString;
        // CreateSubViews reads elements.Length, so groupedViewModels must be a non-null sequence.
        var elements = groupedViewModels?.ToArray();
        _columnCount = columnCount;
        _expanded = initiallyExpanded;
        _infoResourceStringId = infoResourceStringId;
        _childViewArguments = childViewArguments;

        Init(elements);
        HookupEventHandlers();
        SetupView();
    }

    private void HookupEventHandlers()
    {
        Shown += SubViewExpander_Shown;
        _expandButton.Clicked += ExpandButton_Clicked;
        Disposable.Add(_localizer.CultureChanged.Subscribe(OnCultureChange));
        // The initial localized label is also set through the synchronizer.
        InvokeOnMainThread();
    }
    private void ApplyCurrentSettings()
    {
        _expandButton.Label = BuildExpanderButtonString();

        // NoShowAll stops a ShowAll on an ancestor from making a collapsed grid visible again.
        _subViewContainer.NoShowAll = !_expanded;
        if (_expanded)
        {
            _subViewContainer.Show();
        }
        else
        {
            _subViewContainer.Hide();
        }
    }

    private void ExpandButton_Clicked(object sender, EventArgs e)
    {
        _expanded = !_expanded;
        ApplyCurrentSettings();
    }

    private void Init(ViewModelBase[] elements)
    {
        InitUI(elements);
        ApplyCssStyle();
    }

    private void InitUI(ViewModelBase[] elements)
    {
        _subViewContainer = new Grid()
        {
            ColumnHomogeneous = true,
            ColumnSpacing = ColumnSpacing,
            Halign = Align.Fill,
            Hexpand = true,
        };

        _header = new HBox
        {
            Halign = Align.Start,
            MarginBottom = 2
        };

        _expandButton = new Button()
        {
            Halign = Align.Fill,
            Hexpand = true,
            Xalign = XAlign.Left,
            MarginBottom = 4
        };

        _header.PackStart(_expandButton, false, false, 0);

        if (!string.IsNullOrEmpty(_infoResourceStringId))
        {
            _contextHelpButton = new ContextHelpButton(_infoResourceStringId,
                "IconsImages.General_InfoButton_alpha_40x40", "")
            {
                MarginLeft = 8,
                MarginBottom = 5,
                Valign = Align.End,
                Vexpand = false,
                Hexpand = false
            };

            Disposable.Add(_contextHelpButton);

            _header.PackStart(_contextHelpButton, false, false, 0);
        }

        // A placeholder box spanning all columns is attached first, so the grid always holds one
        // child besides the views. HasChildren relies on this by comparing the child count against
        // 1.
        _subViewContainer.Attach(new Box(Orientation.Horizontal, 0), 0, 0, _columnCount, 1);
        CreateSubViews(elements);

        PackStart(_header, false, true, 0);
        PackStart(_subViewContainer, false, true, 0);

        // ShowAll makes everything visible, including a grid that should start collapsed.
        // ApplyCurrentSettings in SetupView and in the Shown handler hides it again.
        this.ShowAll();
    }

    private object[] BuildArgumentList(ViewModelBase element)
    {
        object[] argumentList;
        if (_childViewArguments != null && _childViewArguments.Length > 0)
        {
            // The view-model always comes first, followed by the shared arguments; with two extra
            // arguments the result is [vm, a, b].
            List<object> list = new List<object>(1 + _childViewArguments.Length);
            list.Add(element);
            list.AddRange(_childViewArguments);
            argumentList = list.ToArray();
        }
        else
        {
            argumentList = new object[] { element };
        }

        return argumentList;
    }

    private void CreateSubViews(ViewModelBase[] elements)
    {
        for (var i = 0; i < elements.Length; ++i)
        {
            var element = elements[i];
            // Views fill the grid row by row. With three columns, index 4 lands at row 1, column
            // 1. _columnCount must be at least 1.
            var row = i / _columnCount;
            var column = i % _columnCount;

            SetupSubView(element, column, row);
        }
    }

    private void SetupSubView(ViewModelBase element, int column, int row)
    {
        var argumentList = BuildArgumentList(element);
        // A view that is not a Widget is skipped silently and is never tracked.
        if (_viewLocator.CreateView(element.GetType(), argumentList) is not Widget vb)
        {
            return;
        }

        _childViews.Add(element, vb);
        _subViewContainer.Attach(vb, column, row, 1, 1);
        ChildViewDisposable.Add(vb);
    }

    public void AddChild(ViewModelBase viewModel)
    {
        // The grid's child count, which includes the placeholder box, is handed to the helper to
        // choose the next cell.
        var point = GtkHelpers.GetNextChildCoordinate(_subViewContainer.Children.Length, _columnCount);
        SetupSubView(viewModel, point.Column, point.Row);
    }

    public void RemoveChild(ViewModelBase viewModel)
    {
        if (!_childViews.TryGetValue(viewModel, out var viewToRemove))
        {
            return;
        }

        // The view is taken out of the grid, the map and the disposable group before it is
        // disposed.
        _subViewContainer.Remove(viewToRemove);
        _childViews.Remove(viewModel);
        ChildViewDisposable.Remove(viewToRemove);
        viewToRemove.Dispose();
    }

    public void ClearChildren()
    {
        // The values are copied first, because the dictionary is cleared before the loop runs.
        var childrenToBeRemoved = _childViews.Values.ToArray();
        _childViews.Clear();
        foreach (var child in childrenToBeRemoved)
        {
            _subViewContainer.Remove(child);
        }

        // CompositeDisposable.Clear disposes every registered child view as it removes it.
        ChildViewDisposable.Clear();
    }

    /// <summary>
    /// True once at least one child view exists besides the placeholder box.
    /// </summary>
    public bool HasChildren => _subViewContainer.Children.Length > 1;

    public uint ColumnSpacing
    {
        get => _columnSpacing;
        set
        {
            _columnSpacing = value;
            if (_subViewContainer != null)
            {
                _subViewContainer.ColumnSpacing = _columnSpacing;
            }
        }
    }

    protected virtual void ApplyCssStyle()
    {
        var css = @"
@define-color ceb_normal_colour {{MultiStateNormalForegroundColor}};
@define-color ceb_disabled_colour {{MultiStateDisabledForegroundColor}};

@define-color ceb_normal_bg_colour {{MultiStateNormalBackgroundColor}};
@define-color ceb_disabled_bg_colour {{MultiStateDisabledBackgroundColor}};

.ceb_button,
.ceb_button * {
  box-shadow: none;
  text-shadow: none;
  border: none;
  border-image: none;
  background-image: none;
  color: @ceb_normal_colour;
  background-color: @ceb_normal_bg_colour;
}

.ceb_box {
color: transparent;
border-color: transparent;
background-color: transparent;
}

.ceb_button:{{$disabled}},
.ceb_button:{{$disabled}} * {
  color: @ceb_disabled_colour;
  background-color: @ceb_disabled_bg_colour;
  background-image: none;
}
";

        var engine = new VariableSubstitutionEngine();
        // The {{$disabled}} placeholder in the CSS resolves through these mappings, one tied to
        // GTK 3.18 and one with no version. The engine chooses between them.
        engine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
            new VariableMapping(null, "disabled")
        });

        _expanderButtonThemedStyle = new ThemeCssProvider(css, engine);
        _expanderButtonThemedStyle.ThemeWidget(_expandButton, new[] { "velbebex_medium_font_size", "ceb_button" });
        Disposable.Add(_expanderButtonThemedStyle);
    }

    private string GetArrowStringPerState()
    {
        // An expanded grid shows the raise arrow, and a collapsed one shows the lower arrow.
        return _expanded ? RaiseArrow : LowerArrow;
    }

    private void InvokeOnMainThread()
    {
        _synchronizer.InvokeOnMainThread(UpdateSubViewButtonLabel);
    }

    private string BuildExpanderButtonString()
    {
        var arrowChar = GetArrowStringPerState();
        var localizerString = _localizer.GetString(_labelStringId);
        // When collapsed, the label reads ▼ followed by a space and the localized text.
        return $"{arrowChar} {localizerString}";
    }
    private void SetupView()
    {
        ApplyCurrentSettings();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposable.Dispose();
            ChildViewDisposable.Dispose();
            // The click handler is detached explicitly. Disposable holds the culture subscription,
            // the help button and the themed style.
            _expandButton.Clicked -= ExpandButton_Clicked;
        }

        base.Dispose(disposing);
    }
    private void SubViewExpander_Shown(object sender, EventArgs e)
    {
        // Runs after each show, so a collapsed grid is hidden again.
        ApplyCurrentSettings();
    }

    private void OnCultureChange(CultureInfo cultureInfo)
    {
        InvokeOnMainThread();
    }

    private void UpdateSubViewButtonLabel()
    {
        _expandButton.Label = BuildExpanderButtonString();
    }
}
