/*
 * Lays out the threshold settings for frequency counting as a grid. A picture sits in column 0
 * across rows 0–1. The upper and lower threshold editors fill column 1. An input-range control
 * runs along row 2 across both columns. Each threshold is a CalculatorEntry, bound by expressions
 * to a value and its allowed range, wrapped in a PlusMinusGroup whose buttons run the view model's
 * increase and decrease commands. The input range is a read-only label with its own plus and minus
 * buttons. The theme provider must exist before any Create helper runs, the whole grid shows only
 * while IsEnabled holds, and every subscription and widget is collected for disposal.
 */
namespace GarraRioViews;

using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Gtk;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using static GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions;

/// <summary> Frequency counting range view.
/// </summary>
internal sealed class FrequencyCountingRangesView : Grid
{
   private readonly ChannelFrequencyCountingRangesViewModel viewModel;
   /// <summary>
   /// Assigned in InitializeComponents before the Create helpers run; CreateTitleLabel and
   /// CreateInputRange dereference it.
   /// </summary>
   private ThemeCssProvider themeCssProvider;

   /// <summary> Initialises a new instance of the <see cref="FrequencyCountingRangesView"/>
   /// class.
   /// </summary>
   public FrequencyCountingRangesView(ChannelFrequencyCountingRangesViewModel viewmodel)
   {
      this.viewModel = viewmodel;
      this.InitializeComponents();
      this.viewModel.Invalidate();
   }

   /// <summary>
   /// This is a plain raw string literal, not an interpolated one, so the double-brace tokens stay
   /// in the text exactly as written; the two class names are the ones passed to ThemeWidget below.
   /// </summary>
   private static string Css => """

   .title_label_colour {
     color: {{MainWindowForegroundColor}};
     font-size: {{$mediumFont}};
   }

   .content_label_colour {
     color: {{UpDownGroupContainerEnabledTitleColor}};
     font-size: {{$mediumFont}};
   }

   """;

   /// <summary>
   /// Initialized before the constructor body, so InitializeComponents can add to it straight away.
   /// </summary>
   private readonly CompositeDisposable disposables = new();

   private void InitializeComponents()
   {
      this.Valign = Align.Start;
      this.Halign = Align.Fill;
      this.Vexpand = false;
      this.Hexpand = false;

      // Created first because the later helpers theme their labels through it.
      this.themeCssProvider = new ThemeCssProvider(Css, null);
      this.disposables.Add(this.themeCssProvider);

      Widget image = this.CreateThresholdImage();
      Widget upperThreshold = this.CreateUpperThreshold();
      Widget lowerThreshold = this.CreateLowerThreshold();
      Widget inputRange = this.CreateInputRange();

      // The top margin drops the picture below the upper threshold's title label rather than
      // aligning it with the grid's top edge.
      image.MarginRight = 6;
      image.MarginTop = 20;

      upperThreshold.MarginBottom = 15;

      inputRange.MarginTop = 15;

      //   Picture   Upper threshold
      //   0,0       1,0
      this.Attach(image, 0, 0, 1, 2);

      //             Lower threshold
      //             1,1
      //   Input range
      //   0,2
      this.Attach(upperThreshold, 1, 0, 1, 1);
      // Upper and lower thresholds stack in column 1 beside the picture, which spans both rows.
      this.Attach(lowerThreshold, 1, 1, 1, 1);

      // The input range spans both columns under the picture and thresholds; the binding that
      // follows hides the whole grid whenever IsEnabled is false.
      this.Attach(inputRange, 0, 2, 2, 1);

      // To show/hide the view.
      this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsEnabled, visible => this.Visible = visible));
   }

   private Widget CreateThresholdImage()
   {
      Image image = new()
      {
         Valign = Align.Start,
         Halign = Align.Start,
         HeightRequest = 79,
         WidthRequest = 92
      };
      // The requested 92×79 size is a quarter of the dimensions in the resource key (368/4 = 92,
      // 316/4 = 79), matching HeightRequest and WidthRequest above.
      this.disposables.Add(image.Localize(key: "IconsImages.FrequencyCounting_ThresholdImage_368x316", 92, 79));
      this.disposables.Add(image);

      return image;
   }

   private Widget CreateUpperThreshold()
   {
      PlusMinusGroup group = this.CreateCalculatorGroup(
         viewmodel: this.viewModel,
         valueExpression: vm => vm.UpperThresholdValue,
         rangeExpression: vm => vm.UpperThresholdRange,
         sensitiveExpression: () => this.viewModel.IsEnabled,
         commandIncrement: this.viewModel.IncreaseUpperThresholdValue,
         commandDecrement: this.viewModel.DecreaseUpperThresholdValue);
      // Sets the starting sensitivity directly, alongside the IsEnabled binding attached inside
      // CreatePlusMinusGroup.
      group.Sensitive = this.viewModel.IsEnabled;

      return this.CreateLabelledWidget(labelId: "Toolbars.ChannelFrequencyUpperThresholdLabel", widget: group);
   }

   private Widget CreateLowerThreshold()
   {
      PlusMinusGroup group = this.CreateCalculatorGroup(
         viewmodel: this.viewModel,
         valueExpression: vm => vm.LowerThresholdValue,
         rangeExpression: vm => vm.LowerThresholdRange,
         sensitiveExpression: () => this.viewModel.IsEnabled,
         commandIncrement: this.viewModel.IncreaseLowerThresholdValue,
         commandDecrement: this.viewModel.DecreaseLowerThresholdValue);
      group.Sensitive = this.viewModel.IsEnabled;

      return this.CreateLabelledWidget(labelId: "Toolbars.ChannelFrequencyLowerThresholdLabel", widget: group);
   }

   /// <summary>
   /// The input range cannot be typed in; the value shown is a label, and only the plus and minus
   /// commands change it.
   /// </summary>
   private Widget CreateInputRange()
   {
      Label titleLabel = this.CreateTitleLabel(labelId: "Toolbars.ChannelFrequencyDeviceInputRangeLabel");

      Label valueLabel = new Label();
      // The range is turned into a resource key with ToResourceString(3, true); a null range falls
      // back to the key "{}".
      this.disposables.Add(valueLabel.Localize(key: this.viewModel.InputRange?.ToResourceString(3, true) ?? "{}"));
      // Each change of InputRange creates a new Localize subscription, which stays in disposables
      // until the view is disposed.
      this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.InputRange, range => this.disposables.Add(valueLabel.Localize(key: range?.ToResourceString(3, true) ?? "{}"))));

      this.themeCssProvider.ThemeWidget(valueLabel, cssClass: "content_label_colour");

      // Wrapping the label gives CreatePlusMinusGroup a container widget to place between its
      // buttons.
      EventBox valueBox = new EventBox() { valueLabel };

      PlusMinusGroup inputRangeGroup = this.CreatePlusMinusGroup(this.viewModel, () => this.viewModel.IsEnabled, this.viewModel.IncreaseInputRange, this.viewModel.DecreaseInputRange, valueBox);
      inputRangeGroup.WidthRequest = 128;
      inputRangeGroup.Sensitive = this.viewModel.IsEnabled;

      VBox box = new VBox { Halign = Align.Start };
      box.PackStart(titleLabel, expand: false, fill: true, padding: 0);
      box.PackStart(inputRangeGroup, expand: false, fill: false, padding: 0);

      return box;
   }

   /// <summary>
   /// The entry gets its value and limits through the two expressions. The EventBox around it
   /// receives button releases and opens the entry's popup, and the result is wrapped in a
   /// plus/minus group.
   /// </summary>
   private PlusMinusGroup CreateCalculatorGroup<TViewModel>(TViewModel viewmodel, Expression<Func<TViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>> valueExpression, Expression<Func<TViewModel, Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>>> rangeExpression, Expression<Func<object>> sensitiveExpression, System.Windows.Input.ICommand commandIncrement, System.Windows.Input.ICommand commandDecrement) where TViewModel : ViewModelBase
   {
      CalculatorEntry<TViewModel> entry = new(viewmodel, valueExpression, rangeExpression, PositionType.Bottom, 3, false, null, default);
      this.disposables.Add(entry);

      EventBox eventBox = new EventBox { entry };

      this.disposables.Add(Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
            addHandler: h => eventBox.ButtonReleaseEvent += h,
            removeHandler: h => eventBox.ButtonReleaseEvent -= h)
         .Subscribe(p =>
         {
            // In GDK, button 1 is the primary mouse button; releases of other buttons are ignored.
            if (p.EventArgs.Event.Button == 1)
            {
               entry.ShowPopup();
            }
         }));

      return this.CreatePlusMinusGroup(viewmodel: viewmodel, sensitiveExpression: sensitiveExpression, commandIncrement: commandIncrement, commandDecrement: commandDecrement, numberEdit: eventBox);
   }

   private PlusMinusGroup CreatePlusMinusGroup<TViewModel>(TViewModel viewmodel, Expression<Func<object>> sensitiveExpression, System.Windows.Input.ICommand commandIncrement, System.Windows.Input.ICommand commandDecrement, Widget numberEdit) where TViewModel : ViewModelBase
   {
      // The decrement command is passed before the increment command, matching the minus-then-plus
      // parameter order of this constructor call.
      PlusMinusGroup group = new(numberEdit, commandDecrement, commandIncrement, UpDownGroupDimensions.ButtonWidth, PlusMinusButtonPanelImageSize, false, true)
      {
         Halign = Align.Fill,
         Hexpand = false,
         HeightRequest = 22
      };
      // Keeps the group's Sensitive in step with the given expression, which every caller here
      // points at IsEnabled.
      this.disposables.Add(group.AttachPropertyUp(viewmodel, () => group.Sensitive, sensitiveExpression));

      this.disposables.Add(group);

      return group;
   }

   /// <summary>
   /// Stacks a themed title label above the given widget; both children expand and fill the box.
   /// </summary>
   private Widget CreateLabelledWidget(string labelId, Widget widget)
   {
      Label label = this.CreateTitleLabel(labelId);

      VBox box = new VBox { Halign = Align.Fill, Valign = Align.Start, Hexpand = true };
      box.PackStart(label, expand: true, fill: true, padding: 0);
      box.PackStart(widget, expand: true, fill: true, padding: 0);

      return box;
   }

   /// <summary>
   /// Depends on themeCssProvider, so it may only be called after InitializeComponents has assigned
   /// it.
   /// </summary>
   private Label CreateTitleLabel(string labelId)
   {
      Label label = new Label
      {
         Valign = Align.Center,
         Halign = Align.Start,
         Hexpand = false,
         HeightRequest = 15,
         MarginBottom = 5
      };
      this.disposables.Add(label.Localize(key: labelId));
      this.themeCssProvider.ThemeWidget(label, cssClass: "title_label_colour");

      return label;
   }

   /// <inheritdoc/>
   protected override void Dispose(bool disposing)
   {
      // Releases every subscription, widget and the theme provider gathered above, and only on an
      // explicit dispose.
      if (disposing)
      {
         this.disposables.Dispose();
      }

      base.Dispose(disposing);
   }
}
