using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.GTK.Viewports.ViewChannel;

/// <summary>
/// Header with hint label and help button, above a single column of one button per mask toggle
/// item.
/// </summary>
public class MaskToggleView : Grid
{
    private readonly MaskToggleViewModel    mViewModel;

    /// <summary>
    /// Resolved when the field is initialised, before the constructor runs, so it is ready when the
    /// buttons are created.
    /// </summary>
    private readonly IViewLocator          mViewLocator               = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable   mViewDisposables           = new();
    /// <summary>
    /// Kept apart from mViewDisposables so the buttons can be disposed and rebuilt on their own
    /// whenever the item collection changes.
    /// </summary>
    private readonly CompositeDisposable   mToggleButtonDisposables   = new();

    private Label                          ContextHintLabel;
    private Grid                           ButtonsGrid;
    private ContextHelpButton              ContextHelpButton;

    public MaskToggleView(MaskToggleViewModel vm)
    {
        mViewModel = vm;

        initializeComponents();
        bindComponentProperties();
        bindComponentFunctionality();

        // Applies the current help-button visibility through the binding made in
        // bindComponentFunctionality.
        mViewModel.Invalidate();
    }

    /// <summary>
    ///     Creates and lays out the components of the view.
    /// </summary>
    private void initializeComponents()
    {
        // Main Grid
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;
        MarginBottom = 15;

        // Context Hint Label
        ContextHintLabel = new Label
        {
            Valign = Align.Start,
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };
        mViewDisposables.Add(ContextHintLabel);

        // Context Help Button
        ContextHelpButton = new ContextHelpButton(null, "IconsImages.General_InfoButton_alpha_40x40", "")
        {
            Valign = Align.Start,
            Halign = Align.Start,
            Visible = mViewModel.IsContextHelpVisible 
        };
        mViewDisposables.Add(ContextHelpButton);
        ContextHelpButton.UpdateMessageLabel("Viewports.MasksWaveformOverlayContextHelp");

        // HeaderGrid
        var HeaderGrid = new Grid { ColumnSpacing = 5 };
        mViewDisposables.Add(HeaderGrid);
        HeaderGrid.Attach(ContextHintLabel,0,0,1,1);
        HeaderGrid.Attach(ContextHelpButton, 1,0,1,1);

        // Buttons Grid
        ButtonsGrid = new Grid
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            ColumnHomogeneous = true,
            RowSpacing = 4,
            ColumnSpacing = 4,
        };
        mViewDisposables.Add(ButtonsGrid);
        
        // Needs ButtonsGrid to exist already; the buttons are attached to it here.
        InitializeButtons();

        // Attaching all of the grids and buttons.
        this.Attach(HeaderGrid, 0, 0, 1, 1);
        this.Attach(ButtonsGrid, 0, 1, 1, 1);           

        // This view needs to be styled like a viewport member.
        setStyling();
    }

    /// <summary>
    ///     Will create and attach MaskToggle Buttons to the member toggle buttons.
    /// </summary>
    private void InitializeButtons()
    {
        // One row per item in collection order, so item i goes in row i of a single column.
        for (int i = 0; i < mViewModel.MaskToggleItems.Count; i++)
        {
            var toggleItemViewModel = mViewModel.MaskToggleItems[i];
            var view = createToggleButtonFromViewModel(toggleItemViewModel);
            ButtonsGrid.Attach(view, 0, i, 1, 1);
        }
        // ShowAll is needed because widgets added after the parent has been shown stay hidden
        // otherwise.
        ButtonsGrid.ShowAll();
    }

    /// <summary>
    ///     Creates and binds a Toggle Member Button to the Button Grid.
    /// </summary>
    private Widget createToggleButtonFromViewModel(MaskToggleItemViewModel toggleItemViewModelViewModel)
    {
        // The view locator picks the view type from the view model type; a result that is not a
        // Widget becomes null.
        var view = mViewLocator.CreateView(toggleItemViewModelViewModel.GetType(), new object[] { toggleItemViewModelViewModel }) as Widget;
        mToggleButtonDisposables.Add(view);
        return view;
    }

    /// <summary>
    ///     Applies the theme to the context hint label.
    /// </summary>
    private void setStyling()
    {
        var themedProvider = new ThemedCssProvider();
        mViewDisposables.Add(themedProvider);
        themedProvider.ThemeWidget(ContextHintLabel);
    }

    private void bindComponentProperties()
    {
        // Localizations
        mViewDisposables.Add(ContextHintLabel.Localize("Viewports.MaskToggle",false));
    }

    private void bindComponentFunctionality()
    {
        // Context Hint from view model subscription
        mViewModel.MaskToggleItems.CollectionChanged += updateViewModelMaskToggleItems;
            
        // Checking if the Context Help button needs to be visible or not.
        mViewDisposables.Add(mViewModel.AttachMethodUp(() => mViewModel.IsContextHelpVisible, UpdateToggleButtonIsVisible));
    }

    private void updateViewModelMaskToggleItems(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Children returns a snapshot, so it is read again after each removal until the grid is
        // empty.
        while (ButtonsGrid.Children.Length != 0)
        {
            var toggleButtonView = ButtonsGrid.Children[0];
            ButtonsGrid.Remove(toggleButtonView);
        }
        // Clear disposes the removed button views, which also releases their view model bindings.
        mToggleButtonDisposables.Clear(); // Destroy any alive MaskToggleItemViews.
            
        InitializeButtons();  // Recreate based on new collection of Toggle Button ViewModels.
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            mViewDisposables.Dispose();
            mToggleButtonDisposables.Dispose();
            // Unhooked so the view model does not keep this disposed view alive or call into it.
            mViewModel.MaskToggleItems.CollectionChanged -= updateViewModelMaskToggleItems;
        }
        base.Dispose(disposing);
    }

    private void UpdateToggleButtonIsVisible(bool isVisible) =>
        ContextHelpButton.Visible = isVisible;
}
