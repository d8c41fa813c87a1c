/*
 * A lightbox dialog for choosing a shortcut configuration and listing the shortcuts it defines. A
 * configuration row sits at the top, a scrolling box of category views in the middle and an OK
 * button at the bottom. Whenever the view model's ShortcutConfiguration changes, the category
 * views are removed and rebuilt from Categories, and the dialog's size request is recalculated.
 */
using Velbebex.ViewModels.Settings.Shortcuts;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Reactive.Disposables;
using Gtk;

#nullable enable
namespace GarraRioViews;

internal sealed class ManageShortcutsDialog : LightBoxView
{
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private readonly ManageShortcutsViewModel? viewModel;
  private FixedButton okButton;
  /// <summary>
  /// Resolved from the default IoC container when the dialog is created; it is used to build one
  /// view per category.
  /// </summary>
  private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
  private ThemedSlider slider;
  private VBox categoriesBox;

  public ManageShortcutsDialog(ViewModelBase viewModel)
    : base(viewModel as Velbebex.Interfaces.UI.ILightboxViewModel)
  {
    this.viewModel = viewModel as ManageShortcutsViewModel;
    // A view model of another type leaves the dialog empty: no widgets are built and no events are
    // attached.
    if (this.viewModel == null)
      return;
    this.InitializeComponent();
    this.AttachEvents();
  }
  
  private void AttachEvents()
  {
    this.okButton.Clicked += new EventHandler(this.OkButton_Clicked);
    this.disposables.Add(Disposable.Create(() => this.okButton.Clicked -= new EventHandler(this.OkButton_Clicked)));
    // Calls OnShortcutConfigurationChanged with the new value whenever ShortcutConfiguration
    // changes.
    this.disposables.Add(this.viewModel.AttachMethodUp<ManageShortcutsViewModel, string>(() => this.viewModel.ShortcutConfiguration, this.OnShortcutConfigurationChanged));
  }

  private void OnShortcutConfigurationChanged(string configuration)
  {
    // Clears the current category views before PopulateCategories adds fresh ones, so the old list
    // isn't shown alongside the new one.
    foreach (Widget child in this.categoriesBox.Children)
      this.categoriesBox.Remove(child);
    this.PopulateCategories();
  }
  
  /// <summary>
  /// The configuration row is packed first and the OK button is packed at the end, so the
  /// categories area stays between them. CreateCategoriesArea has to run before PopulateCategories,
  /// which fills categoriesBox.
  /// </summary>
  private void InitializeComponent()
  {
    this.Visible = true;
    this.Vexpand = true;
    this.Halign = Align.Fill;
    this.Valign = Align.Start;
    this.disposables.Add(this.Title.Localize(this.viewModel.TitleResourceString, false));
    this.CreateConfigurationRow();
    this.CreateCategoriesArea();
    this.PopulateCategories();
    this.CreateOkButton();
    this.ShowAll();
  }
  
  /// <summary>
  /// 30 for the frame, 22 per category and 16 per shortcut. Example: 2 categories and 10
  /// shortcuts give 30+44+160 = 234. The result is capped at 800.
  /// </summary>
  private int CalculateHeight()
  {
    int shortcutCount = 0;
    foreach (ShortcutsCategoryViewModel category in this.viewModel.Categories)
      shortcutCount += category.Shortcuts.Count;
    int height = 30;
    height += this.viewModel.Categories.Count * 22;
    height += shortcutCount * 16;
    return height > 800 ? 800 : height;
  }
  
  private void CreateCategoriesArea()
  {
    this.slider = new ThemedSlider(true, false, false, null, null)
    {
      Halign = Align.Fill,
      Valign = Align.Fill
    };
    this.disposables.Add(this.slider);
    // The list asks for its full height, so the dialog shows every shortcut (the computed height is only a minimum).
    this.slider.GetScrolledWindow.PropagateNaturalHeight = true;
    this.categoriesBox = new VBox()
    {
      Halign = Align.Fill,
      Valign = Align.Start
    };
    this.disposables.Add(this.categoriesBox);
    this.slider.Add(this.categoriesBox);
    ((Container) this.Content).Add(this.slider);
  }
  
  private void CreateConfigurationRow()
  {
    // A horizontal choice list bound to ShortcutConfiguration, with ShortcutConfigurationChoices
    // as its options. The key pattern "Shortcuts.Configuration_{0}" is passed for the choice
    // labels.
    MultiStateListRow<ManageShortcutsViewModel> multiStateListRow = new MultiStateListRow<ManageShortcutsViewModel>(this.viewModel, vm => vm.ShortcutConfiguration, vm => vm.ShortcutConfigurationChoices, "Shortcuts.Configuration_{0}", null, MultiStateListOrientation.Horizontal, null, true, 2, -1, -1, true, true, 0)
    {
      MarginLeft = 10,
      MarginRight = 10,
      MarginTop = 10,
      MarginBottom = 10,
      Halign = Align.Fill,
      Valign = Align.Start,
      Hexpand = true,
      Vexpand = false,
      RowHeight = 22
    };
    this.disposables.Add(multiStateListRow);
    ((Box) this.Content).PackStart(multiStateListRow, false, false, 0U);
  }
  
  private void PopulateCategories()
  {
    foreach (ShortcutsCategoryViewModel category in this.viewModel.Categories)
    {
      // The view locator picks the view from the category's runtime type; any result that isn't a
      // ShortcutsCategoryView is skipped.
      ShortcutsCategoryView categoryView = this.viewLocator.CreateView(category.GetType(), category) as ShortcutsCategoryView;
      if (categoryView != null)
      {
        this.disposables.Add(categoryView);
        this.categoriesBox.Add(categoryView);
      }
    }
    // Width is fixed at 350, and height follows the category and shortcut counts through
    // CalculateHeight.
    this.SetSizeRequest(350, this.CalculateHeight());
  }
  
  private void CreateOkButton()
  {
    Label child = new Label();
    this.disposables.Add(child);
    this.disposables.Add(child.Localize("CommonTerms.OK", false));
    // The OK button is right-aligned in a row packed at the bottom of the content.
    this.okButton = new FixedButton(child, true, true)
    {
      WidthRequest = ButtonDimensions.SmallLightBoxButtonWidth,
      HeightRequest = ButtonDimensions.SmallLightBoxButtonHeight,
      Margin = 5
    };
    this.disposables.Add(this.okButton);
    HBox child1 = new HBox();
    this.disposables.Add(child1);
    child1.Margin = 5;
    child1.PackEnd(this.okButton, false, false, 0U);
    ((Box) this.Content).PackEnd(child1, false, false, 0U);
  }
  
  /// <summary>
  /// OK runs the Ok command, which closes the dialog keeping the chosen configuration.
  /// </summary>
  private void OkButton_Clicked(object sender, EventArgs e) => this.viewModel.Ok.Execute(null);
  
  protected override void Dispose(bool disposing)
  {
    // Base disposal runs before the owned widgets and bindings are released.
    base.Dispose(disposing);
    if (!disposing)
      return;
    this.disposables.Dispose();
  }
}
