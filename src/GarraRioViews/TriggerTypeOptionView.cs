/*
 * Shows the current trigger type as an image with its localised name, next to a Change Type button
 * that opens a popover grid of every available trigger type. When CurrentTriggerAndDirection
 * changes, the image is reloaded and the popover is hidden. A choice view is created through the
 * view locator for each item in Choices, and all of them are rebuilt whenever that collection
 * changes. Handlers added by hand are paired with removal actions in the same CompositeDisposable,
 * so disposing the view detaches them from the button and from the Choices collection.
 */
using System;
using System.Collections.Specialized;
using System.Linq.Expressions;
using Gdk;
using Gtk;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Action = System.Action;

namespace GarraRioViews
{
    internal sealed class TriggerTypeOptionView : Grid
    {
        /// <summary>
        /// Resolves a view for each choice view model from its runtime type.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private Label typeLabel;

        private FixedButton changeTypeButton;

        private Image triggerImage;

        private FixedSizedTextBox triggerNameTextBox;

        private HBox currentTriggerBox;

        private Grid choicesGrid;

        private Label demoModeLabel;

        private readonly TriggerTypeOptionViewModel viewModel;

        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Kept apart from disposables so the choice views can be disposed and rebuilt on each
        /// Choices change without touching anything else.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable choiceViews = new();

        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new();
        private readonly ThemeCssProvider themeProvider;

        private ThemedPopover popover;
        /// <summary>
        /// The themed_text class is applied to the trigger name box in CreateControls; the {{...}}
        /// placeholders are handed to ThemeCssProvider as written.
        /// </summary>
        private const string ThemedTextCss = @"
.themed_text {
  color: {{MainWindowForegroundColor}};
  font-size: {{$xsmallFont}}
}";

        public TriggerTypeOptionView(TriggerTypeOptionViewModel vm, int lengthAvailable)
        {
            WidthRequest = lengthAvailable;
            viewModel = vm;
            // Created before CreateControls, because the trigger name box is themed with it there.
            themeProvider = new ThemeCssProvider(ThemedTextCss, null);
            disposables.Add(themeProvider);

            CreateControls();
            WireupEvents();

            viewModel.Invalidate();
        }

        private void CreateControls()
        {
            VBox controlSection = new(false, 0);
            Halign = Align.Start;
            Hexpand = false;
            MarginTop = 15;

            typeLabel = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            disposables.Add(typeLabel.Localize("Triggers.Type", false));
            controlSection.PackStart(typeLabel, false, false, 0);

            demoModeLabel = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                Wrap = true,
                Xalign = 0,
                MarginTop = 5,
                MarginBottom = 10,
                // Its visibility follows the view model, not the options panel's ShowAll.
                NoShowAll = true,
            };
            disposables.Add(demoModeLabel.Localize("Triggers.NotAvailableInDemoModeMessage", false));
            controlSection.PackStart(demoModeLabel, false, false, 0);

            changeTypeButton = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
            };
            changeTypeButton.ButtonReleaseEvent += TriggerControl_Pressed;
            disposables.Add(changeTypeButton);
            disposables.Add(changeTypeButton.Localize("Triggers.ChangeType"));
            // Registers the handler's removal so that disposing the view detaches
            // TriggerControl_Pressed from the button.
            disposables.Add(System.Reactive.Disposables.Disposable.Create(DisconnectEvents));

            // The first image comes from CurrentTriggerAndDirection at construction; later changes
            // go through UpdateCurrentImage.
            string imageIdString = TriggerLocalisations.TriggerTypeToImageIdConverter(viewModel.CurrentTriggerAndDirection);

            // Resource bytes are loaded into a 54 by 34 pixbuf, the same size UpdateCurrentImage
            // uses.
            triggerImage = new Image {Pixbuf = new Pixbuf(localizer.GetObject(imageIdString) as byte[], 54, 34)};

            triggerNameTextBox = new FixedSizedTextBox
            {
                MultiLine = true,
                Hexpand = false,
                Vexpand = true,
                Halign = Align.Center,
                Valign = Align.Fill,
                Justify = Justification.Center,
                Xalign = 0.5f,
                Yalign = 0.5f,
                WidthRequest = 54,
                HeightRequest = 24,
                MaxFontSize = FontSizeVariables.ExtraSmallFontSize,
                MaxWidth = 54,
                MaxHeight = 24,
                LineWrapMode = Pango.WrapMode.Char
            };
            disposables.Add(triggerNameTextBox);
            themeProvider.ThemeWidget(triggerNameTextBox, new[] { "themed_text" }, false);
            Gtk.VBox a = new();
            a.PackStart(triggerImage, false, false, 0);
            a.PackStart(triggerNameTextBox, false, false, 0);

            currentTriggerBox = new HBox(false, 0)
            {
                Halign = Align.Fill,
                Hexpand = true
            };
            currentTriggerBox.PackStart(a, false, false, 0);
            currentTriggerBox.PackEnd(changeTypeButton, true, true, 0);

            controlSection.PackStart(currentTriggerBox, false, false, 0);
            choicesGrid = new Grid
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                ColumnHomogeneous = true,
                RowHomogeneous = true,
                MarginTop = 8,
                MarginBottom = 8,
                MarginLeft = 8,
                MarginRight = 8
            };

            Add(controlSection);

            // CreatePopup must run before PopulateChoices, because it creates the grid that the
            // choices are attached to and places it in the popover.
            CreatePopup();

            PopulateChoices();
            ThemeWidgets();
        }

        private void PopulateChoices()
        {
            // i counts only the views actually created, so the grid fills four columns row by row
            // without gaps; the fifth view lands at column 0, row 1.
            var i = 0;
            foreach (TriggerTypeSelectionItemViewModel choice in viewModel.Choices)
            {
                // A choice whose type yields no Widget is skipped and takes no grid cell.
                if (viewLocator.CreateView(choice.GetType(), new object[] { choice }) is Widget choiceView)
                {
                    choicesGrid.Attach(choiceView, i % 4, i / 4, 1, 1);
                    // Tracked so that Choices_Changed can dispose these views before rebuilding.
                    choiceViews.Add(choiceView);
                    ++i;
                }
            }
        }

        private void CreatePopup()
        {
            choicesGrid = new Grid
            {
                ColumnHomogeneous = true,
                RowHomogeneous = true
            };
            // Anchored to changeTypeButton, which CreateControls builds before calling here.
            var a = new ThemedPopover(changeTypeButton)
            {
                Position = PositionType.Bottom,
                Child = choicesGrid
            };
            disposables.Add(a);
            popover = a;
        }

        private void ThemeWidgets()
        {
            var a = new ThemedCssProvider();
            disposables.Add(a);

            a.ThemeWidget(typeLabel);
            a.ThemeWidget(demoModeLabel);
        }

        private void WireupEvents()
        {
            // Each change reloads the image and also closes the popover.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.CurrentTriggerAndDirection, UpdateCurrentImage));
            // The name text is re-localised whenever CurrentTrigger changes.
            disposables.Add(triggerNameTextBox.Localize(() => triggerNameTextBox.ContentText, viewModel, new Expression<Func<object>>[]
            {
                () => viewModel.CurrentTrigger
            }, GetTriggerTitleText));
            // Subscribed by hand; the matching UnsubscribeChoices is registered next so that
            // disposal detaches it.
            viewModel.Choices.CollectionChanged += Choices_Changed;
            disposables.Add(System.Reactive.Disposables.Disposable.Create(UnsubscribeChoices));
            disposables.Add(demoModeLabel.AttachPropertyUp(viewModel, () => demoModeLabel.Visible, () => viewModel.IsDemoLabelVisible));
        }

        /// <summary>
        /// Any change, whatever its action, rebuilds the whole grid. Children are removed one at a
        /// time from index 0, their views are disposed through choiceViews.Clear, and every choice
        /// is recreated in order.
        /// </summary>
        private void Choices_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            while (choicesGrid.Children.Length > 0)
            {
                choicesGrid.Remove(choicesGrid.Children[0]);
            }

            choiceViews.Clear();
            PopulateChoices();
        }

        private void TriggerControl_Pressed(object sndr, ButtonReleaseEventArgs e)
        {
            // ShowAll also shows the choice views inside the popover's grid.
            popover.ShowAll();
        }

        private void UpdateCurrentImage(string selectedTriggerId)
        {
            // selectedTriggerId is the new CurrentTriggerAndDirection value passed by the binding.
            string imageId = TriggerLocalisations.TriggerTypeToImageIdConverter(selectedTriggerId);
            triggerImage.Pixbuf = new Pixbuf(localizer.GetObject(imageId) as byte[], 54, 34);
            popover.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
                // choiceViews is disposed separately because it is not part of disposables.
                choiceViews.Dispose();
            }

            base.Dispose(disposing);
        }

        private void DisconnectEvents()
        {
            changeTypeButton.ButtonReleaseEvent -= TriggerControl_Pressed;
        }

        /// <summary>
        /// Ignores args and reads CurrentTrigger directly from the view model to find the title id.
        /// </summary>
        private string GetTriggerTitleText(object[] args)
        {
            return @"\{}" + localizer.GetString(TriggerLocalisations.TriggerTypeToTitleIdConverter(viewModel.CurrentTrigger));
        }

        private void UnsubscribeChoices()
        {
            viewModel.Choices.CollectionChanged -= Choices_Changed;
        }
    }
}
