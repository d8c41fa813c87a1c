/*
 * Shows a recent-files lightbox: a five-column grid of tile views inside a scrolling slider, with
 * a Browse button at the bottom left and Cancel at the bottom right. Construct builds and themes
 * the widget tree and sets the fixed 569 by 399 size. InitializeComponents then localizes the
 * title and the browse text, wires the buttons to the view model's commands and fills the grid.
 * Tiles come from the view locator, one per entry of RecentFileItems. Like every widget and
 * binding here, they go into the base class's Disposables and are released with the view.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Dialogs.RecentFiles;
using GarraRio.GTK.Helpers.Theme;


namespace GarraRioViews;

sealed class RecentFilesDialogView : LightBoxView
{
    /// <summary>
    /// Shared by all instances and used to set the initial button captions in Construct.
    /// </summary>
    private static readonly Localizer s_localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName)!;
    private readonly RecentFilesDialogViewModel _viewModel;

    // Theme resources
    private ThemedCssProvider _cssProvider = null!;

    private const string AbvLightboxContent =
            """

            .abv_lightbox_content {
              background-color: {{BackwashColor}};
              border-bottom-left-radius: {{$largeCornerRadius}};
              border-bottom-right-radius: {{$largeCornerRadius}};
              border-left-width: 1px;
              border-right-width: 1px;
              font-size: {{$mediumFont}};
            }

            .scroll_content { background-color: {{ButtonNormalBackgroundColor}};
            }
            """;

    // UI members.
    private Button _cancelButton = null!;
    private Button _browseButton = null!;
    private Grid _grid = null!;
    private ThemedSlider _slider = null!;
    readonly IViewLocator locator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName)!;

    public RecentFilesDialogView(RecentFilesDialogViewModel vm) : base(vm)
    {
        _viewModel = vm;
        // Construct must run first, because InitializeComponents binds to _browseButton and
        // _cancelButton and fills _grid.
        Construct();
        InitializeComponents();
    }

    void Construct()
    {

        HeightRequest = 399;
        WidthRequest = 569;

        // A CSS provider to use with themed items in this view
        _cssProvider = new ThemedCssProvider();
        Disposables.Add(_cssProvider);

        // Our root grid
        Grid contentGrid = new()
        {
            ColumnHomogeneous = false,
            RowHomogeneous = false,
            Name = "RecentFilesDialogViewGrid",
            Vexpand = true, Valign = Align.Fill,
            Hexpand = true, Halign = Align.Fill,
        };

        // The tile grid has equal-width columns and does not expand, so it keeps its natural size
        // at the top left of the slider.
        _grid = new()
        {
            ColumnHomogeneous = true,
            RowHomogeneous = false,
            Hexpand = false, Halign = Align.Start,
            Vexpand = false, Valign = Align.Start,
            Name = "RecentFileGrid",
            MarginTop = 5, MarginLeft = 7, MarginBottom = 10, MarginRight = 0,
        };
        Disposables.Add(_grid);

        _slider = new ThemedSlider(true, false, false)
        {
            Vexpand = true, Valign = Align.Fill,
        };
        _slider.Add(_grid);
        Disposables.Add(_slider);

        _browseButton =  new FixedButton(s_localizer.GetString("CommonTerms.UpdateServiceCheck"), true, true)
        {
            WidthRequest = 93,
            HeightRequest = 22,
            Halign = Align.Start, Valign = Align.End,
            Name = "BrowsButton",
            MarginLeft = 7, MarginTop = 10, MarginBottom = 10, MarginRight = 10,
        };
        Disposables.Add(_browseButton);

        _cancelButton = new FixedButton(s_localizer.GetString("CommonTerms.Cancel"), true, true)
        {
            WidthRequest = 93,
            HeightRequest = 22,
            Halign = Align.End, Valign = Align.End,
            Name = "CancelButton",
            MarginLeft = 10, MarginTop = 10, MarginBottom = 10, MarginRight = 7,
        };
        Disposables.Add(_cancelButton);

        //We add our content here thus placing it in the Gtk.Window's container.
        contentGrid.Attach(_slider, 0, 0, 3, 1);
        // The slider spans all three columns of row 0. Browse takes column 0 and Cancel column 2
        // of row 1, leaving column 1 empty between them.
        contentGrid.Attach(_browseButton, 0, 1, 1, 1);
        contentGrid.Attach(_cancelButton, 2, 1, 1, 1);
        Content.Add(contentGrid);
        // The content fills the dialog's 569x399, so the slider shows the tiles and not only its
        // natural height.
        Content.Valign = Content.Halign = Align.Fill;

        // Themes the outer grid as the dialog body and the slider with the button background
        // colour. The evaluator is kept in Disposables until the view is disposed.
        ThemeCssProvider evaluator = new(AbvLightboxContent, null);
        evaluator.ThemeWidget(contentGrid, "abv_lightbox_content");
        evaluator.ThemeWidget(_slider, "scroll_content");
        Disposables.Add(evaluator);
    }

    void InitializeComponents()
    {
        // Window title, from parent class.
        Disposables.Add(Title.Localize(_viewModel.TitleResourceString));

        // Browse button
        Disposables.Add(_browseButton.Localize("LoadAndSave.Browse"));

        // 'Cancel' button.
        Disposables.Add(_cancelButton.AttachObserver(_viewModel.CloseCommand));

        // The attached observer runs the close command once per click of Cancel. Each handler is
        // removed on dispose so the view model does not keep calling into a disposed widget.
        _browseButton.Clicked += OnBrowseButtonClicked;
        Disposables.Add(Disposable.Create(() => _browseButton.Clicked -= OnBrowseButtonClicked));

        // Tiles are attached before ShowAll so they are shown together with the rest of the tree.
        AddRecentItems();
        ShowAll();
    }

    private void AddRecentItems()
    {
        var i = 0;
        foreach (RecentFileItemView? recentItem in _viewModel.RecentFileItems
                         .Select(rfiVm => locator.CreateView(rfiVm.GetType(), rfiVm) as RecentFileItemView))
        {
            // Entries whose created view is not a RecentFileItemView are skipped without advancing
            // i, so the grid has no gaps.
            if (recentItem is null) continue;

            Disposables.Add(recentItem);
            recentItem.MarginTop = 5;
            recentItem.MarginLeft = 3;
            recentItem.MarginRight = 2;
            recentItem.Valign = Align.Start;
            // Tiles fill the grid row by row, five per row; for example, i = 7 lands in column 7 %
            // 5 = 2 of row 7 / 5 = 1.
            _grid.Attach(recentItem, i % 5, i / 5, 1, 1);
            ++i;
        }
    }

    /// <summary>
    /// Runs the browse command with a null parameter on each click of Browse.
    /// </summary>
    private void OnBrowseButtonClicked(object? sender, EventArgs args) => _viewModel.BrowseCommand.Execute(null);
    private void OnCloseButtonClicked(object? sender, EventArgs args) => _viewModel.CloseCommand.Execute(null);
}
