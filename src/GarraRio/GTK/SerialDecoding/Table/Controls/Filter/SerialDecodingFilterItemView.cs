/*
 * Shows one applied filter as a pill made of two parts: a label button and a delete button on its
 * right. Clicking the label marks the pill as selected and opens a popover above it holding the
 * filter's setup view. Pressing Return inside the popover closes it. The delete button is bound to
 * the view model's Delete command. The label is rebuilt from the view model's Name whenever the
 * name changes or the UI culture changes, and the middle operator part is translated. Every
 * widget, binding and event handler created here goes into one CompositeDisposable, so Dispose
 * releases them all together.
 */
using Gdk;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;

namespace GarraRio.GTK.SerialDecoding.Table.Controls.Filter;

public class SerialDecodingFilterItemView : Grid
{
    private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Holds the two mutually exclusive state classes for the filter button. SetStyleClass keeps
    /// exactly one of them applied at a time.
    /// </summary>
    private static readonly IReadOnlyList<string> filterStateClasses = ["fi_selected", "fi_normal"];

    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private readonly CompositeDisposable disposables = [];

    private FixedTextButton filterButton;

    private Button deleteButton;

    private ThemedPopover popover;

    private Box popoverBox;

    private Grid setupView;

    private ThemeCssProvider themeProvider;

    private readonly SerialDecodingFilterItemViewModel viewModel;

    private const string FilterItemCss = "\r\n@define-color fi_fg_normal {{ButtonNormalForegroundColor}};\r\n@define-color fi_fg_hover {{ButtonHoverForegroundColor}};\r\n@define-color fi_fg_pressed {{ButtonPressedForegroundColor}};\r\n@define-color fi_fg_disabled {{ButtonDisabledForegroundColor}};\r\n\r\n@define-color db_fg_normal {{UpDownButtonNormalForegroundColor}};\r\n@define-color db_fg_hover {{UpDownButtonHoverForegroundColor}};\r\n@define-color db_fg_insensitive {{UpDownButtonDisabledForegroundColor}};\r\n@define-color db_fg_active {{UpDownButtonPressedForegroundColor}};\r\n\r\n@define-color fi_bg_normal {{ButtonNormalBackgroundColor}};\r\n@define-color fi_bg_selected {{ButtonLightSelectedBackgroundColor}};\r\n@define-color fi_bg_hover {{ButtonHoverBackgroundColor}};\r\n@define-color fi_bg_pressed {{ButtonPressedBackgroundColor}};\r\n@define-color fi_bg_disabled {{ButtonDisabledBackgroundColor}};\r\n\r\n@define-color db_bg_normal {{UpDownButtonNormalBackgroundColor}};\r\n@define-color db_bg_hover {{UpDownButtonHoverBackgroundColor}};\r\n@define-color db_bg_insensitive {{UpDownButtonDisabledBackgroundColor}};\r\n@define-color db_bg_active {{UpDownButtonPressedBackgroundColor}};\r\n\r\n@define-color fi_border_normal {{ButtonNormalBorderColor}};\r\n@define-color fi_border_disabled {{ButtonDisabledBorderColor}};\r\n\r\n.fi_button {\r\n  border-radius: {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$normalCornerRadius}};\r\n  background-image:none;\r\n}\r\n\r\n.fi_button:active {\r\n  color: @fi_fg_pressed;\r\n  background: @fi_bg_pressed;\r\n  border-color: @fi_bg_pressed;\r\n}\r\n\r\n.fi_button:hover {\r\n  color: @fi_fg_hover;\r\n  background: @fi_bg_hover;\r\n  border-color: @fi_bg_hover;\r\n}\r\n\r\n.fi_button:{{$disabled}} {\r\n  color: @fi_fg_hover;\r\n  background: @fi_bg_hover;\r\n  border-color: @fi_border_disabled;\r\n}\r\n\r\n.fi_normal {\r\n  color: @fi_fg_normal;\r\n  background: @fi_bg_normal;\r\n  border: solid @fi_border_normal 1px;\r\n}\r\n\r\n.fi_selected {\r\n  color: @fi_fg_normal;\r\n  background: @fi_bg_selected;\r\n  border: solid @fi_bg_selected 1px;\r\n}\r\n\r\n.placeholder_entry {\r\n  border-color: {{ButtonNormalBorderColor}};\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px;\r\n}\r\n\r\n.delete_button {\r\n  border-radius: {{$noneCornerRadius}} {{$normalCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}};\r\n  color: @db_fg_normal;\r\n  background-color: @db_bg_normal;\r\n  background-image:none;\r\n}\r\n\r\n.delete_button:hover {\r\n  color: @db_fg_hover;  \r\n  background-color: @db_bg_hover;\r\n}\r\n\r\n.delete_button:active {\r\n  color: @db_fg_active;\r\n  background-color: @db_bg_active;\r\n}\r\n\r\n.delete_button:{{$disabled}} {\r\n  color: @db_fg_insensitive;\r\n  background-color: @db_bg_insensitive;\r\n}\r\n";

    public SerialDecodingFilterItemView(SerialDecodingFilterItemViewModel vm)
    {
        viewModel = vm;
        // BindViewModel depends on filterButton and deleteButton, so the layout must be built
        // first. Invalidate is called last, after all the bindings are attached.
        this.BuildLayout();
        this.BindViewModel();
        ((Velbebex.MVVM.Base.ViewModelBase)viewModel).Invalidate();
    }

    private void BuildLayout()
    {
        ((Widget)this).Hexpand = false;
        ((Widget)this).Vexpand = false;
        // The button starts with the raw Name. UpdateLabel replaces it with the formatted,
        // localized text once the name binding fires. The text is limited to 270 pixels and
        // ellipsized at the end, and its font scales between the extra-small and small sizes.
        filterButton = new FixedTextButton(viewModel.Name, keepWidth: false, keepHeight: true)
        {
            Hexpand = true,
            Vexpand = true,
            Halign = Align.Fill,
            Valign = Align.Fill,
            HeightRequest = 22,
            MaxFontSize = FontSizeVariables.SmallFontSize,
            MinFontSize = FontSizeVariables.ExtraSmallFontSize,
            LabelMaxWidth = 270,
            Ellipsize = EllipsizeMode.End,
            LabelMargin = 4
        };
        ThemedImage widget = new ThemedImage("IconsImages.Measurements_Delete_alpha_48x64", isInverted: true, 12, 16);
        deleteButton = new Button
        {
            WidthRequest = 25,
            Image = widget
        };
        // These are disposed together with the view. The popover and the setup grid are added to
        // the same collection later.
        disposables.Add(filterButton);
        disposables.Add(widget);
        disposables.Add(deleteButton);
        this.BuildPopover();
        ((Grid)this).Attach((Widget)filterButton, 0, 0, 1, 1);
        ((Grid)this).Attach((Widget)deleteButton, 1, 0, 1, 1);
        this.ApplyTheme();
        ((Widget)this).ShowAll();
    }

    private void BuildPopover()
    {
        popoverBox = new Box(Orientation.Horizontal, 0)
        {
            Margin = 10
        };
        // The setup view is made through the view locator for the setup view model's type. It gets
        // a fixed 375-pixel width and is anchored to the bottom-left of the popover box.
        setupView = this.CreateSetupView(viewModel.SetupViewModel, 375);
        ((Container)popoverBox).Add((Widget)setupView);
        popover = new ThemedPopover(this)
        {
            Position = PositionType.Top,
            Child = popoverBox
        };
        disposables.Add(popover);
        ((Widget)popoverBox).KeyReleaseEvent += new KeyReleaseEventHandler(this.OnPopoverKeyReleased);
        // The handler is removed when the disposables are released, so popoverBox stops calling
        // into this view after it is disposed.
        disposables.Add(Disposable.Create(() => ((Widget)popoverBox).KeyReleaseEvent -= new KeyReleaseEventHandler(this.OnPopoverKeyReleased)));
    }

    private Grid CreateSetupView(ViewModelBase setupViewModel, int width)
    {
        // Returns null when the located view is missing or is not a Grid. Otherwise the grid is
        // tracked for disposal and sized before it is returned.
        Grid grid = viewLocator.CreateView(setupViewModel.GetType(), new object[1] { setupViewModel }) as Grid;
        if (grid == null)
        {
            return null;
        }
        disposables.Add(grid);
        ((Widget)grid).WidthRequest = width;
        ((Widget)grid).Halign = Align.Start;
        ((Widget)grid).Valign = Align.End;
        ((Widget)grid).Hexpand = false;
        ((Widget)grid).Vexpand = false;
        return grid;
    }

    private void OnPopoverKeyReleased(object _, KeyReleaseEventArgs e)
    {
        // Only the Return key closes the popover. Other key releases pass through unchanged.
        if (e.Event.Key == Gdk.Key.Return)
        {
            this.HidePopover();
        }
    }

    private void ApplyTheme()
    {
        VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
        // Defines the {{$disabled}} placeholder used in the CSS. One mapping is tied to GTK
        // version 3.18 and gives "insensitive"; the other has no version and gives "disabled". The
        // engine chooses which one is written into the selectors.
        variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3u, 18u), "insensitive"),
            new VariableMapping(null, "disabled")
        });
        themeProvider = new ThemeCssProvider("\r\n@define-color fi_fg_normal {{ButtonNormalForegroundColor}};\r\n@define-color fi_fg_hover {{ButtonHoverForegroundColor}};\r\n@define-color fi_fg_pressed {{ButtonPressedForegroundColor}};\r\n@define-color fi_fg_disabled {{ButtonDisabledForegroundColor}};\r\n\r\n@define-color db_fg_normal {{UpDownButtonNormalForegroundColor}};\r\n@define-color db_fg_hover {{UpDownButtonHoverForegroundColor}};\r\n@define-color db_fg_insensitive {{UpDownButtonDisabledForegroundColor}};\r\n@define-color db_fg_active {{UpDownButtonPressedForegroundColor}};\r\n\r\n@define-color fi_bg_normal {{ButtonNormalBackgroundColor}};\r\n@define-color fi_bg_selected {{ButtonLightSelectedBackgroundColor}};\r\n@define-color fi_bg_hover {{ButtonHoverBackgroundColor}};\r\n@define-color fi_bg_pressed {{ButtonPressedBackgroundColor}};\r\n@define-color fi_bg_disabled {{ButtonDisabledBackgroundColor}};\r\n\r\n@define-color db_bg_normal {{UpDownButtonNormalBackgroundColor}};\r\n@define-color db_bg_hover {{UpDownButtonHoverBackgroundColor}};\r\n@define-color db_bg_insensitive {{UpDownButtonDisabledBackgroundColor}};\r\n@define-color db_bg_active {{UpDownButtonPressedBackgroundColor}};\r\n\r\n@define-color fi_border_normal {{ButtonNormalBorderColor}};\r\n@define-color fi_border_disabled {{ButtonDisabledBorderColor}};\r\n\r\n.fi_button {\r\n  border-radius: {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$normalCornerRadius}};\r\n  background-image:none;\r\n}\r\n\r\n.fi_button:active {\r\n  color: @fi_fg_pressed;\r\n  background: @fi_bg_pressed;\r\n  border-color: @fi_bg_pressed;\r\n}\r\n\r\n.fi_button:hover {\r\n  color: @fi_fg_hover;\r\n  background: @fi_bg_hover;\r\n  border-color: @fi_bg_hover;\r\n}\r\n\r\n.fi_button:{{$disabled}} {\r\n  color: @fi_fg_hover;\r\n  background: @fi_bg_hover;\r\n  border-color: @fi_border_disabled;\r\n}\r\n\r\n.fi_normal {\r\n  color: @fi_fg_normal;\r\n  background: @fi_bg_normal;\r\n  border: solid @fi_border_normal 1px;\r\n}\r\n\r\n.fi_selected {\r\n  color: @fi_fg_normal;\r\n  background: @fi_bg_selected;\r\n  border: solid @fi_bg_selected 1px;\r\n}\r\n\r\n.placeholder_entry {\r\n  border-color: {{ButtonNormalBorderColor}};\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px;\r\n}\r\n\r\n.delete_button {\r\n  border-radius: {{$noneCornerRadius}} {{$normalCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}};\r\n  color: @db_fg_normal;\r\n  background-color: @db_bg_normal;\r\n  background-image:none;\r\n}\r\n\r\n.delete_button:hover {\r\n  color: @db_fg_hover;  \r\n  background-color: @db_bg_hover;\r\n}\r\n\r\n.delete_button:active {\r\n  color: @db_fg_active;\r\n  background-color: @db_bg_active;\r\n}\r\n\r\n.delete_button:{{$disabled}} {\r\n  color: @db_fg_insensitive;\r\n  background-color: @db_bg_insensitive;\r\n}\r\n", variableSubstitutionEngine);
        using (new ThemedCssProvider())
        {
            // Adds the fi_button and delete_button classes while keeping each widget's default
            // classes. These classes give the two halves their facing corner radii, so together
            // they look like one pill.
            themeProvider.ThemeWidget(filterButton, "fi_button", suppressDefaultClasses: false);
            themeProvider.ThemeWidget(deleteButton, "delete_button", suppressDefaultClasses: false);
        }
        // Every item starts in the unselected look.
        this.SetSelectedTheme(themeAsSelected: false);
    }

    private void SetSelectedTheme(bool themeAsSelected)
    {
        this.SetStyleClass(themeAsSelected ? "fi_selected" : "fi_normal");
    }

    private void SetStyleClass(string styleClass)
    {
        // Removes every other state class before adding the requested one. For example, asking for
        // "fi_selected" removes "fi_normal" if it is present, then adds "fi_selected". The Any
        // check removes a class only when it is actually on the button.
        IEnumerable<string> source = filterStateClasses.Where((string otherClass) => otherClass != styleClass);
        foreach (string styleToBeRemoved in source)
        {
            if (((Widget)filterButton).StyleContext.ListClasses().Any((string className) => className == styleToBeRemoved))
            {
                ((Widget)filterButton).StyleContext.RemoveClass(styleToBeRemoved);
            }
        }
        ((Widget)filterButton).StyleContext.AddClass(styleClass);
    }

    private void BindViewModel()
    {
        // Clicking delete runs the view model's Delete command. The returned handle unbinds it on
        // dispose.
        disposables.Add(Velbebex.MVVM.GTK.ButtonExtensions.AttachObserver(deleteButton, viewModel.Delete));
        // Calls UpdateLabel with the new value each time the view model's Name changes.
        disposables.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp(viewModel, () => viewModel.Name, this.UpdateLabel));
        filterButton.Clicked += this.OnFilterButtonClicked;
        disposables.Add(Disposable.Create(() => filterButton.Clicked -= new EventHandler(this.OnFilterButtonClicked)));
        // Operator names are translated, so a culture change rebuilds the label from the current
        // Name.
        disposables.Add(localizer.CultureChanged.Subscribe((Action<CultureInfo>)delegate
        {
            this.UpdateLabel(viewModel.Name);
        }));
    }

    private void UpdateLabel(string name)
    {
        // Only a name with exactly two colons is treated as three parts, and its middle part is
        // looked up under SerialDecoding.FilterOperators. For example, "a:b:c" becomes "a : " +
        // the localized text for key SerialDecoding.FilterOperators.b + " : c", while "a:b" just
        // becomes "a : b".
        string[] array = name.Split(':');
        if (array.Length == 3)
        {
            array[1] = localizer.GetString("SerialDecoding.FilterOperators." + array[1]);
        }
        filterButton.Label = string.Join(" : ", array);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }

    private void OnFilterButtonClicked(object sender, EventArgs args)
    {
        // The pill is switched to the selected look when the popover opens. Hiding the popover
        // does not change this look back.
        this.SetSelectedTheme(themeAsSelected: true);
        ((Widget)popover).ShowAll();
    }

    private void HidePopover()
    {
        ((Widget)popover).Hide();
    }
}
