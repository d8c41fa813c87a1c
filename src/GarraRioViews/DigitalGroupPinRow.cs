/*
 * Renders one pin of a digital group as a grid row. A toggle button, obtained through the view
 * locator, spans four columns, followed by move-up and move-down image buttons. The widgets are
 * built once, but UpdatePin can rebind the same row to another pin view model, and then only the
 * per-pin command subscriptions are replaced. The move buttons are visible only for pins included
 * in the group.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DigitalChannels.Groups;
using static Velbebex.MVVM.GTK.ButtonExtensions;

namespace GarraRioViews;

internal sealed class DigitalGroupPinRow : Grid
{
    /// <summary>
    /// Holds only the subscriptions tied to the current pin and is recreated on each UpdatePin,
    /// whereas disposables lasts as long as the row.
    /// </summary>
    private CompositeDisposable pinDisposables;
    private static readonly Velbebex.MVVM.ViewLocation.IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable disposables = new ();
    private Button moveUpButton;
    private Button moveDownButton;
    private DigitalGroupToggleButton toggleButton;
    private const string Css = @"
        .bordered-image-button {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
        }

        .bordered-image-button:hover {
          background-color: {{ButtonHoverBackgroundColor}};
        }";


    public DigitalGroupPinRow(DigitalGroupPinViewModel viewModel)
    {
        InitializeComponent(viewModel);
        InitializeTheme();
        UpdatePin(viewModel);
    }

    
    public void UpdatePin(DigitalGroupPinViewModel pinViewModel)
    {
        pinDisposables?.Dispose();
        pinDisposables = new CompositeDisposable();
        // toggleButton stays null when the located view is not a DigitalGroupToggleButton, hence
        // the null-conditional call.
        toggleButton?.BindViewModel(pinViewModel.TogglePinViewModel);
        AttachCommands(pinViewModel);

        if (pinViewModel.IncludedInGroup)
        {
            moveUpButton.Visible = true;
            moveDownButton.Visible = true;
            // NoShowAll stops a later ShowAll on a parent from overriding the Visible value chosen
            // here.
            moveUpButton.NoShowAll = true;
            moveDownButton.NoShowAll = true;
        }
        else
        {
            moveUpButton.Visible = false;
            moveDownButton.Visible = false;
            moveUpButton.NoShowAll = true;
            moveDownButton.NoShowAll = true;
        }

        pinViewModel.Invalidate();
    }
    
    
    private void InitializeComponent(DigitalGroupPinViewModel viewModel)
    {
        ColumnHomogeneous = true;
        if (ViewLocator.CreateView(viewModel.TogglePinViewModel.GetType(), viewModel.TogglePinViewModel) is DigitalGroupToggleButton toggleView)
        {
            toggleButton = toggleView;
            disposables.Add(toggleView);
            Attach(toggleView, 0, 0, 4, 1);
        }
        
        moveUpButton = new ThemedImageButton("IconsImages.MSO_UpArrow_Alpha_76x64", false, 20, 20)
        {
            MarginLeft = 5
        };
        disposables.Add(moveUpButton);
        Attach(moveUpButton, 4, 0, 1, 1);
        moveDownButton = new ThemedImageButton("IconsImages.MSO_DownArrow_Alpha_76x64", false, 20, 20)
        {
            MarginLeft = 5
        };
        disposables.Add(moveDownButton);
        Attach(moveDownButton, 5, 0, 1, 1);
        var box = new Box(Orientation.Horizontal, 0);
        Attach(box, 0, 0, 6, 1);
    }
    
    
    private void AttachCommands(DigitalGroupPinViewModel pinViewModel)
    {
        pinDisposables.Add(moveUpButton.AttachObserver(pinViewModel.MoveUpCommand));
        pinDisposables.Add(moveDownButton.AttachObserver(pinViewModel.MoveDownCommand));
    }


    private void InitializeTheme()
    {
        var cssProvider = new ThemeCssProvider(Css, null);
        disposables.Add(cssProvider);
        cssProvider.ThemeWidget(moveUpButton, "bordered-image-button");
        cssProvider.ThemeWidget(moveDownButton, "bordered-image-button");
    }
    

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
            pinDisposables?.Dispose();
        }

        base.Dispose(disposing);
    }
}
