/*
 * Shows a single grid row with a colour-tinted ruler icon and three engineering-notation text
 * fields bound to the view model's First, Second and Difference values. A shared CSS class sets
 * the text colour of the three fields. Property bindings keep the row's visibility, the icon
 * colour and the fields' digit count in step with the view model. Widgets, the CSS provider and
 * the subscriptions all go into one CompositeDisposable that Dispose releases.
 */
using Velbebex.Common;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM;
using Velbebex.ViewModels.Graph;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;
using System.Reactive.Disposables;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRio.GTK.Graph
{
  public class RulerCrossingPointsView: Gtk.Grid
  {
    #region Instance variable declarations

    private readonly RulerCrossingPointsViewModel viewModel;
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private const string textBoxCss = @"
.rcp_textbox {
  color: {{DialogForegroundColor}};
}
";
    private ThemedImage rulerIcon;
    private EngineeringText<RulerCrossingPointsViewModel> firstText;
    private EngineeringText<RulerCrossingPointsViewModel> secondText;
    private EngineeringText<RulerCrossingPointsViewModel> differenceText;

    #endregion

    public RulerCrossingPointsView(RulerCrossingPointsViewModel vm)
    {
      viewModel = vm;
      InitializeComponents();
      BindViewModel();
      viewModel.Invalidate();
    }

    #region Event handlers

    #endregion

    #region Private methods

    private void InitializeComponents()
    {
      // Makes all 11 columns the same width, so each text field's 3-column span gets an equal
      // share.
      ColumnHomogeneous = true;
      rulerIcon = new ThemedImage("IconsImages.TrackingRuler_64x64", false, 16, 16)
      {
        PredeterminedColor = viewModel.Colour,
        Margin = 2
      };
      // Each field reads one view-model property, passes the text through unchanged and starts
      // with 3 digits, which matches a SignificantFigures value of 4.
      firstText = new EngineeringText<RulerCrossingPointsViewModel>(viewModel, vm => vm.First, text => text, 3)
      {
        MaxLength = 20,
        WidthChars = 10,
        Alignment = 0.5f,
        HasFrame = false
      };
      secondText = new EngineeringText<RulerCrossingPointsViewModel>(viewModel, vm => vm.Second, text => text, 3)
      {
        MaxLength = 20,
        WidthChars = 10,
        Alignment = 0.5f,
        HasFrame = false
      };
      differenceText = new EngineeringText<RulerCrossingPointsViewModel>(viewModel, vm => vm.Difference, text => text, 3)
      {
        MaxLength = 20,
        WidthChars = 10,
        Alignment = 0.5f,
        HasFrame = false
      };

      var bar = new Gtk.Box(Gtk.Orientation.Horizontal, 0);
      disposables.Add(bar);

      disposables.Add(rulerIcon);
      disposables.Add(firstText);
      disposables.Add(secondText);
      disposables.Add(differenceText);
      // The bar spans all 11 columns of row 0 beneath the other cells. The icon takes column 0,
      // and the fields take columns 1–3, 4–6 and 7–9.
      Attach(bar, 0, 0, 11, 1);
      Attach(rulerIcon, 0, 0, 1, 1);
      Attach(firstText, 1, 0, 3, 1);
      Attach(secondText, 4, 0, 3, 1);
      Attach(differenceText, 7, 0, 3, 1);

      var cssProviderContext = new ThemeCssProvider(textBoxCss, null);
      disposables.Add(cssProviderContext);
      cssProviderContext.ThemeWidget(firstText, "rcp_textbox", false);
      cssProviderContext.ThemeWidget(secondText, "rcp_textbox", false);
      cssProviderContext.ThemeWidget(differenceText, "rcp_textbox", false);

      // Sets the initial visibility from the view model; ShowAll then shows the children.
      Visible = viewModel.IsVisible;
      ShowAll();
    }

    private void BindViewModel()
    {
      disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible, OnIsVisibleChanged));
      disposables.Add(viewModel.AttachMethodUp(() => viewModel.Colour, OnColourChanged));
      disposables.Add(viewModel.AttachMethodUp(() => viewModel.SignificantFigures, OnSignificantFiguresChanged));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        disposables.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Private methods

    private void OnIsVisibleChanged(bool visible)
    {
      Visible = visible;

      if (visible)
      {
        ShowAll();
      }
      else
      {
        Hide();
      }
      // Set after toggling, so a later ShowAll on an ancestor does not override the view model's
      // visibility.
      NoShowAll = true;
    }

    private void OnColourChanged(Color colour)
    {
      rulerIcon.PredeterminedColor = colour;
    }

    private void OnSignificantFiguresChanged(int notation)
    {
      // The fields take digits after the first significant one. For example, 4 significant figures
      // sets NumDigits to 3.
      firstText.NumDigits = notation - 1;
      secondText.NumDigits = notation - 1;
      differenceText.NumDigits = notation - 1;
    }

    #endregion
  }
}
