/*
 * Builds the edge-decoder input panel: a three-column grid with the analog input view across row 0
 * and the invert, threshold and hysteresis controls in the three columns of row 1. The invert
 * buttons, the threshold and hysteresis calculator entries, and the plus/minus buttons all act on
 * the one view model. Each control's Sensitive state is bound to that view model's enabled flags.
 * Every created widget and binding is added to one CompositeDisposable, and Dispose releases it
 * after detaching the two event-box handlers. Left, Right, Top and Bottom report the panel's edges
 * in root-window coordinates.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Gdk;
using Gtk;
using System.Reactive;
using System.Reactive.Disposables;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource
{
  public class EdgeDecoderInputView : Grid
  {
    private readonly EdgeDecoderInputViewModel viewModel;
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    /// <summary>
    /// Created in InitializeComponent before any label, because CreateNewLabel themes each label
    /// with it.
    /// </summary>
    private ThemedCssProvider cssProvider;
    private AnalogDecoderInputView analogDecoderInputView;
    /// <summary>
    /// Kept as a field because InitializeComponentBindings binds its Sensitive state;
    /// InitializeComponent must therefore run first.
    /// </summary>
    private ButtonPanel<EdgeDecoderInputViewModel> widgetGroup;
    private CalculatorEntry<ThresholdDecoderInputViewModel> thresholdCalculatorEntry;
    private PlusMinusGroup thresholdUpDownGroup;
    private EventBox thresholdEventBox;
    private CalculatorEntry<ThresholdDecoderInputViewModel> hysteresisCalculatorEntry;
    private PlusMinusGroup hysteresisUpDownGroup;
    private EventBox hysteresisEventBox;

    public EdgeDecoderInputView(EdgeDecoderInputViewModel viewModel)
    {
      this.viewModel = viewModel;

      InitializeComponent();
      InitializeComponentBindings();

      // Shows the child widgets before Invalidate runs, so the first state the view model pushes
      // applies to visible controls.
      ShowAll();

      this.viewModel.Invalidate();
    }

    public int Left
    {
      get
      {
        int num = 0;
        int num2 = 0;

        // A widget without its own GdkWindow has an allocation relative to its parent's window, so
        // that offset is added before converting. For example, Allocation.X = 30 in a window
        // placed at root x = 200 gives Left = 230.
        if (HasWindow == false)
        {
          num += Allocation.X;
          num2 += Allocation.Y;
        }

        Window.GetRootCoords(num, num2, out num, out num2);

        return num;
      }
    }

    public int Right => Left + AllocatedWidth;

    public int Top
    {
      get
      {
        int num = 0;
        int num2 = 0;

        if (HasWindow == false)
        {
          num += Allocation.X;
          num2 += Allocation.Y;
        }

        // Converts the window-relative point to screen coordinates; Top returns the y half of the
        // same conversion that Left uses.
        Window.GetRootCoords(num, num2, out num, out num2);

        return num2;
      }
    }

    public int Bottom => Top + AllocatedHeight;

    private void InitializeComponent()
    {
      Hexpand = true;
      Halign = Align.Fill;
      ColumnHomogeneous = true;
      ColumnSpacing = 14;

      cssProvider = new ThemedCssProvider();
      disposables.Add(cssProvider);

      analogDecoderInputView = new AnalogDecoderInputView(viewModel, 8);
      disposables.Add(analogDecoderInputView);
      Attach(analogDecoderInputView, 0, 0, 3, 1);

      var invertWidget = CreateInvertWidget();
      var thresholdWidget = CreateThresholdWidget();
      var hysteresisWidget = CreateHysteresisWidget();

      Attach(invertWidget, 0, 1, 1, 1);
      Attach(thresholdWidget, 1, 1, 1, 1);
      Attach(hysteresisWidget, 2, 1, 1, 1);
    }

    private Widget CreateInvertWidget()
    {
      var box = new VBox { MarginTop = 15 };
      disposables.Add(box);

      var label = CreateNewLabel("SerialDecoding.Invert");

      box.PackStart(label, true, true, 0);

      widgetGroup = new ButtonPanel<EdgeDecoderInputViewModel>(viewModel)
      {
        HeightRequest = 22,
        MarginTop = 5
      };

      disposables.Add(widgetGroup);

      box.PackStart(widgetGroup, true, true, 0);

      // Each button runs its own command and shows as active from its own flag, so exactly one of
      // Off/On can appear pressed when the two flags are complements.
      var offButton = widgetGroup.CreateButton(viewModel.InvertOff, vm => vm.IsNotInverted, "CommonTerms.Off");
      disposables.Add(offButton);

      var onButton = widgetGroup.CreateButton(viewModel.InvertOn, vm => vm.IsInverted, "CommonTerms.On", -1, false, true);
      disposables.Add(onButton);

      return box;
    }

    private Widget CreateThresholdWidget()
    {
      var box = new VBox { MarginTop = 15 };
      disposables.Add(box);

      var label = CreateNewLabel("SerialDecoding.Threshold");

      box.PackStart(label, true, true, 0);

      thresholdCalculatorEntry = new CalculatorEntry<ThresholdDecoderInputViewModel>(viewModel,
                                                                                     vm => vm.Threshold,
                                                                                     vm => vm.ThresholdRange);
      disposables.Add(thresholdCalculatorEntry);

      // The entry is wrapped in an EventBox so that a button release anywhere over it opens the
      // calculator popup.
      thresholdEventBox = new EventBox
      {
        Halign = Align.Fill,
        Hexpand = true,
        Valign = Align.Fill,
        Vexpand = true
      };
      thresholdEventBox.Add(thresholdCalculatorEntry);
      thresholdEventBox.ButtonReleaseEvent += HandleThresholdEventBoxReleaseEvent;

      // The plus/minus group wraps the event box, and its two buttons run the view model's
      // decrease and increase commands for the threshold.
      thresholdUpDownGroup = new PlusMinusGroup(thresholdEventBox,
                                                viewModel.DecreaseThreshold,
                                                viewModel.IncreaseThreshold,
                                                UpDownGroupDimensions.ButtonWidth,
                                                UpDownGroupDimensions.PlusMinusButtonPanelImageSize,
                                                false,
                                                true)
      {
        HeightRequest = 22,
        Halign = Align.Fill,
        Hexpand = true,
        MarginTop = 5
      };
      disposables.Add(thresholdUpDownGroup);

      box.PackStart(thresholdUpDownGroup, true, true, 0);

      return box;
    }

    private Widget CreateHysteresisWidget()
    {
      var grid = new Grid();
      grid.MarginTop = 15;
      disposables.Add(grid);

      var label = CreateNewLabel("SerialDecoding.Hysteresis");

      grid.Attach(label, 0, 0, 1, 1);

      hysteresisCalculatorEntry = new CalculatorEntry<ThresholdDecoderInputViewModel>(viewModel,
                                                                                      vm => vm.Hysteresis,
                                                                                      vm => vm.HysteresisRange);
      disposables.Add(hysteresisCalculatorEntry);

      hysteresisEventBox = new EventBox
      {
        Halign = Align.Fill,
        Hexpand = true,
        Valign = Align.Fill,
        Vexpand = true
      };
      hysteresisEventBox.Add(hysteresisCalculatorEntry);
      hysteresisEventBox.ButtonReleaseEvent += HandleHysteresisEventBoxReleaseEvent;

      // Same layout as the threshold control; here the group spans two grid columns so it sits
      // under both the label and the help button.
      hysteresisUpDownGroup = new PlusMinusGroup(hysteresisEventBox,
                                                 viewModel.DecreaseHysteresis,
                                                 viewModel.IncreaseHysteresis,
                                                 UpDownGroupDimensions.ButtonWidth,
                                                 UpDownGroupDimensions.PlusMinusButtonPanelImageSize,
                                                 false,
                                                 true)
      {
        HeightRequest = 22,
        Halign = Align.Fill,
        Hexpand = true,
        MarginTop = 5
      };
      disposables.Add(hysteresisUpDownGroup);

      // Row 0 holds the label in column 0 and the help button in column 1; row 1 holds the entry
      // group across both columns.
      grid.Attach(hysteresisUpDownGroup, 0, 1, 2, 1);

      var contextHelpButton = new ContextHelpButton("ContextHelp.SerialDecodingHysteresis", "IconsImages.General_InfoButton_alpha_40x40", "")
      {
        Halign = Align.Start,
        Hexpand = false,
        Vexpand = false
      };
      var innerBox = new Box(Orientation.Horizontal, 0)
      {
        contextHelpButton
      };
      innerBox.Hexpand = true;
      innerBox.MarginLeft = 10;
      disposables.Add(contextHelpButton);

      grid.Attach(innerBox, 1, 0, 1, 1);

      return grid;
    }

    private void HandleThresholdEventBoxReleaseEvent(object sender, ButtonReleaseEventArgs args)
    {
      thresholdCalculatorEntry.ShowPopup();
    }

    private void HandleHysteresisEventBoxReleaseEvent(object sender, ButtonReleaseEventArgs args)
    {
      hysteresisCalculatorEntry.ShowPopup();
    }

    private Widget CreateNewLabel(string resourceId)
    {
      // Xalign 0 left-aligns the text inside the label's allocation.
      var label = new Label
      {
        Xalign = 0.0f,
      };
      disposables.Add(label);
      // The localization subscription is kept as well, so it is released with the label rather
      // than outliving the view.
      disposables.Add(label.Localize(resourceId, false));
      cssProvider.ThemeWidget(label);
      return label;
    }

    private void InitializeComponentBindings()
    {
      // Each group's Sensitive property follows the matching enabled flag on the view model, so a
      // disabled option stops responding to input.
      disposables.Add(widgetGroup.AttachPropertyUp(
        viewModel,
        () => widgetGroup.Sensitive,
        () => viewModel.InvertEnabled));

      disposables.Add(thresholdUpDownGroup.AttachPropertyUp(
        viewModel,
        () => thresholdUpDownGroup.Sensitive,
        () => viewModel.ThresholdEnabled));

      disposables.Add(hysteresisUpDownGroup.AttachPropertyUp(
        viewModel,
        () => hysteresisUpDownGroup.Sensitive,
        () => viewModel.HysteresisEnabled));

      // Opacity is set once from the current flags; the bindings above update only Sensitive, not
      // opacity.
      widgetGroup.SetOpacity(viewModel.InvertEnabled);
      thresholdUpDownGroup.SetOpacity(viewModel.ThresholdEnabled);
      hysteresisUpDownGroup.SetOpacity(viewModel.HysteresisEnabled);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing == true)
      {
        // These handlers were attached directly rather than through disposables, so they are
        // removed by hand before the widgets are disposed.
        thresholdEventBox.ButtonReleaseEvent -= HandleThresholdEventBoxReleaseEvent;
        hysteresisEventBox.ButtonReleaseEvent -= HandleHysteresisEventBoxReleaseEvent;

        disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
