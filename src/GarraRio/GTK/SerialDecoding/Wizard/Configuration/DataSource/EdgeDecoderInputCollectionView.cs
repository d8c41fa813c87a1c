/*
 * Shows a GTK grid for an edge decoder input collection: a title row, a header with a count
 * up/down control, column labels and a hysteresis help button, one row view per item view model,
 * and a footer with an invert button. The constructor builds the widgets, attaches observers,
 * shows everything and calls Invalidate on the view model last, once the observers are in place.
 * Collection change events from SingleDecoderInputViewModels add, remove or rebuild the row views,
 * and collectionItems keeps them in the same order as the children of collectionOfDataSources.
 * Every disposable created here goes into one CompositeDisposable that Dispose releases.
 */
using System.Collections.Specialized;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.Commands;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource
{
    public class EdgeDecoderInputCollectionView : Grid
    {
        private readonly EdgeDecoderInputCollectionViewModel viewModel;
        /// <summary>
        /// Created in CreateNumericUpDownControl, with its minus and plus buttons wired to the view
        /// model's Decrease and Increase.
        /// </summary>
        private PlusMinusGroup plusMinusGroup;
        /// <summary>
        /// Its text is replaced by SetNumberOfDataSourceLabelText each time NumberOfDecoderInputs
        /// is reported.
        /// </summary>
        private Label numberOfDataSourcesValueLabel;
        private Label headerLabel;
        /// <summary>
        /// Holds the theme provider, the label localizations, the buttons, the plus/minus group and
        /// the action that unsubscribes from collection changes, so Dispose can release them
        /// together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// CSS template whose double-brace placeholders are filled when ThemeCssProvider is built
        /// from it with the engine from CreateThemeApplicator, which defines the $disabled variable
        /// used in the content label's state selector.
        /// </summary>
        private const string Style =
            """
            
            .small_label_colour {
              color: {{MainWindowForegroundColor}};
              font-size: {{$smallFont}};
            }

            .title_label_colour {
              color: {{MainWindowForegroundColor}};
              font-size: {{$mediumFont}};
            }

            .content_label_colour {
              color: {{UpDownGroupContainerEnabledTitleColor}};
              font-size: {{$mediumFont}};
            }

            .content_label_colour:{{$disabled}} {
              color: {{UpDownGroupContainerDisabledForegroundColor}};
            }

            .bordered-image-button {
              border-color: {{ButtonNormalBorderColor}};
              border-style: solid;
              border-width: 1px;
              border-radius: {{$normalCornerRadius}};
            }

            .bordered-image-button:hover {
              background-color: {{ButtonHoverBackgroundColor}};
            }

            """;
        /// <summary>
        /// Assigned at the start of ConstructView, before any ThemeWidget call;
        /// CreateNumericUpDownControl also uses it, so it must be set before that method runs.
        /// </summary>
        private ThemeCssProvider themeApplicator = null!;
        private ThemedImageButton inverButton;
        /// <summary>
        /// Resolved from the default IoC instance while the field initialisers run, so it is
        /// already available when ConstructView creates the row views.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private VBox collectionOfDataSources;
        /// <summary>
        /// Index i holds the row view for item i, in the order the rows were packed; the Remove
        /// branch of OnCollectionChanged relies on this match.
        /// </summary>
        private readonly List<EdgeDecoderInputCollectionItemView> collectionItems = [];

        public EdgeDecoderInputCollectionView(EdgeDecoderInputCollectionViewModel viewModel)
        {
            this.viewModel = viewModel;
            ConstructView();
            AttachObservers();
            this.ShowAll();
            this.viewModel.Invalidate();
        }

        /// <summary>
        /// Lays out four grid rows, from top to bottom: title, header, item rows and footer.
        /// </summary>
        private void ConstructView()
        {
            Hexpand = true;
            Halign = Align.Fill;
            MarginBottom = 5;

            themeApplicator = CreateThemeApplicator();

            headerLabel = new Label
            {
                Xalign = 0,
                Text = viewModel.Name,
                MarginBottom = 5,
            };
            themeApplicator.ThemeWidget(headerLabel, "title_label_colour", false);

            var headerBox = new HBox(homogeneous: false, spacing: 0)
            {
                Halign = Align.Start,
                MarginBottom = 5,
            };

            // This call relies on themeApplicator having been assigned above.
            var numberOfDataSourcesControl = CreateNumericUpDownControl();
            headerBox.PackStart(numberOfDataSourcesControl, false, false, 0);

            var msbLabel = CreateLabel("DigitalPorts.Msb");
            msbLabel.MarginLeft = 4;
            msbLabel.Valign = Align.End;
            headerBox.PackStart(msbLabel, false, false, 0);
            themeApplicator.ThemeWidget(msbLabel, "small_label_colour", false);

            var invertLabel = CreateLabel("SerialDecoding.Invert");
            invertLabel.MarginLeft = 10;
            invertLabel.Valign = Align.End;
            headerBox.PackStart(invertLabel, false, false, 0);
            themeApplicator.ThemeWidget(invertLabel, "title_label_colour", false);

            var thresholdLabel = CreateLabel("SerialDecoding.Threshold");
            thresholdLabel.MarginLeft = 52;
            thresholdLabel.Valign = Align.End;
            headerBox.PackStart(thresholdLabel, false, false, 0);
            themeApplicator.ThemeWidget(thresholdLabel, "title_label_colour", false);
            
            var hysteresisBox = new HBox();
            hysteresisBox.MarginLeft = 38;
            hysteresisBox.Valign = Align.End;
            var hysteresisLabel = CreateLabel("SerialDecoding.Hysteresis");
            hysteresisLabel.Valign = Align.End;
            hysteresisBox.PackStart(hysteresisLabel, false, false, 0);
            themeApplicator.ThemeWidget(hysteresisLabel, "title_label_colour", false);
            var hysteresisHelpButton = new ContextHelpButton("ContextHelp.SerialDecodingHysteresis","IconsImages.General_InfoButton_alpha_40x40", string.Empty)
            {
                Halign = Align.Start,
                Valign = Align.End,
                Hexpand = false,
                Vexpand = false
            };
            // The help button is disposed along with the view, through disposables.
            disposables.Add(hysteresisHelpButton);
            
            var hysteresisHelpContainer = new Box(Orientation.Horizontal, 0);
            hysteresisHelpContainer.Add(hysteresisHelpButton);
            hysteresisHelpContainer.Hexpand = false;
            hysteresisHelpContainer.Vexpand = false;
            hysteresisHelpContainer.Valign = Align.End;
            hysteresisHelpContainer.MarginLeft = 3;
            hysteresisBox.PackStart(hysteresisHelpContainer, false, false, 0);

            headerBox.PackStart(hysteresisBox, false, false, 0);

            // Homogeneous, so every item row gets the same height, with 5 pixels between rows.
            collectionOfDataSources = new VBox(true, 5)
            {
                MarginBottom = 5
            };
            // Builds rows for the items present at construction; later changes arrive through
            // OnCollectionChanged.
            CreateCollectionItems(viewModel.SingleDecoderInputViewModels.OfType<EdgeDecoderInputCollectionItemViewModel>());

            var footerBox = new HBox();
            var footerLabel = CreateLabel("DigitalPorts.Lsb");
            footerLabel.Valign = Align.Start;
            footerLabel.MarginRight = 9;
            footerLabel.MarginLeft = 52;
            footerBox.PackStart(footerLabel, false, false, 0);
            themeApplicator.ThemeWidget(footerLabel, "small_label_colour", false);

            inverButton = new ThemedImageButton("IconsImages.MSO_Reverse_Alpha_76x64", false, 20, 20, Align.Center, Align.Center);
            footerBox.PackStart(inverButton, false, false, 0);
            disposables.Add(inverButton);
            themeApplicator.ThemeWidget(inverButton, "bordered-image-button", false);

            Attach(headerLabel, 0, 0, 1, 1);
            Attach(headerBox, 0, 1, 1, 1);
            Attach(collectionOfDataSources, 0, 2, 1, 1);
            Attach(footerBox, 0, 3, 1, 1);
        }

        private void CreateCollectionItems(IEnumerable<EdgeDecoderInputCollectionItemViewModel> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                CreateAndAddOneCollectionItem(viewModel);
            }
        }

        /// <summary>
        /// The view locator chooses the view for the runtime type of the view model. A located view
        /// that is not an EdgeDecoderInputCollectionItemView gets no row and no entry in
        /// collectionItems.
        /// </summary>
        private void CreateAndAddOneCollectionItem(EdgeDecoderInputCollectionItemViewModel viewModel)
        {
            // for the time being we know that all our collection items will be EdgeDecoderInputCollectionItemView
            // as that matches the EdgeDecoderInputCollectionItemViewModels although I think the need to cast here
            // will be an artifact of how we create the views as we only really need items through the generic EdgeDecoderInputCollectionItemView
            // and the concrete classes serve no service here.
            if (viewLocator.CreateView(viewModel.GetType(), [viewModel]) is EdgeDecoderInputCollectionItemView view)
            {
                collectionOfDataSources.PackStart(view, false, false, 0);
                collectionItems.Add(view);
            }
        }

        /// <summary>
        /// The disabled variable becomes "insensitive" for GTK up to 3.18 and "disabled" for later
        /// versions, matching the state pseudo-class names GTK CSS uses on each side of that
        /// version.
        /// </summary>
        private ThemeCssProvider CreateThemeApplicator()
        {
            var engine = new VariableSubstitutionEngine();
            engine.Define("disabled",
            [
                new VariableMapping(lastValidVersion: new GtkVersion(3, 18), value: "insensitive"),
                new VariableMapping(lastValidVersion: null, value: "disabled")
            ]);
            var themeApplicator = new ThemeCssProvider(Style, engine);
            disposables.Add(themeApplicator);
            return themeApplicator;
        }

        /// <summary>
        /// Creates a left-aligned label and keeps the disposable returned by Localize, so the
        /// localization is released with this view.
        /// </summary>
        private Widget CreateLabel(string labelKey)
        {
            var label = new Label
            {
                Xalign = 0
            };
            disposables.Add(label.Localize(labelKey, false));
            return label;
        }

        /// <summary>
        /// Wraps the count label in an EventBox inside a PlusMinusGroup. An outer EventBox requests
        /// a width of 71 and aligns to the start, and the VBox keeps the control at the start of
        /// the header row.
        /// </summary>
        private Widget CreateNumericUpDownControl()
        {
            var vbox = new VBox
            {
                Halign = Align.Start,
            };

            // The constructor argument is only the label's first text; it shows until
            // SetNumberOfDataSourceLabelText sets the count.
            numberOfDataSourcesValueLabel = new Label("numberOfDataSourcesValueLabel")
            {
                Valign = Align.Fill
            };
            
            themeApplicator.ThemeWidget(numberOfDataSourcesValueLabel, "content_label_colour", false);
            var plusMinusValueLabelBorder = new EventBox();
            plusMinusValueLabelBorder.Add(numberOfDataSourcesValueLabel);

            plusMinusGroup = new PlusMinusGroup(plusMinusValueLabelBorder,
                viewModel.Decrease, viewModel.Increase,
                UpDownGroupDimensions.ButtonWidth,
                UpDownGroupDimensions.PlusMinusButtonPanelImageSize,
                largeRadius: false,
                showBorder: true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true,
            };

            disposables.Add(plusMinusGroup);
            var container = new EventBox
            {
                WidthRequest = 71,
                Halign = Align.Start
            };
            container.Add(plusMinusGroup);
            vbox.PackStart(container, false, false, 0);
            return vbox;
        }

        /// <summary>
        /// Links the count label to NumberOfDecoderInputs and the invert button to the Invert
        /// command, then subscribes to collection changes. The dispose action removes that handler
        /// when disposables is disposed.
        /// </summary>
        private void AttachObservers()
        {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.NumberOfDecoderInputs, SetNumberOfDataSourceLabelText));
            disposables.Add(inverButton.AttachObserver(viewModel.Invert));

            viewModel.SingleDecoderInputViewModels.CollectionChanged += OnCollectionChanged;
            disposables.AddDisposeAction(() =>
            {
                viewModel.SingleDecoderInputViewModels.CollectionChanged -= OnCollectionChanged;
            });
        }

        /// <summary>
        /// Keeps the row views in step with the view model collection, then calls ShowAll so newly
        /// packed widgets become visible. A Replace action, or any other action not listed, throws.
        /// </summary>
        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // New views are packed after the existing rows and appended to collectionItems.
                case NotifyCollectionChangedAction.Add:
                    // first create all new collection items
                    var newItems = e.NewItems!
                        .OfType<EdgeDecoderInputCollectionItemViewModel>();
                    CreateCollectionItems(newItems);
                    break;
                // Removes one row, at OldStartingIndex. For example, with four rows and item 1
                // removed, row 1 leaves the VBox and the list, and rows 2 and 3 move up to indices
                // 1 and 2.
                case NotifyCollectionChangedAction.Remove:
                    // prescribed behaviour: set to null. When items are removed from the beginning or middle, the other collection items are shifted.
                    // When one item is removed from the end or one item is replaced by null at the end, the size of the new collection is 1 item shorter than the "before" collection
                    // using this fact to remove the ui item at the position right after the last value, but not if we have removed multiple items. This can happen when an item is set to null.
                    // in this case also the ui item will remain. In this fringe case another solution needs to be developed, maybe compare the size of the new and the "before" collection.
                    if (e.OldStartingIndex >= collectionItems.Count)
                    {
                        // An index past the tracked rows returns early, which also skips the
                        // ShowAll call.
                        return;
                    }

                    var singleCollectionItem = collectionItems[e.OldStartingIndex];
                    collectionOfDataSources.Remove(singleCollectionItem);
                    collectionItems.Remove(singleCollectionItem);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset only clears the rows; new rows appear on a later Add.
                    ClearUiCollectionItems();
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Move discards every row and rebuilds all of them from the collection's
                    // current order, so the order of collectionItems matches the collection again.
                    ClearUiCollectionItems();

                    var viewModels = viewModel.SingleDecoderInputViewModels.OfType<EdgeDecoderInputCollectionItemViewModel>();
                    CreateCollectionItems(viewModels);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            this.ShowAll();
        }

        /// <summary>
        /// Takes each row out of the container, disposes it and empties the list, so
        /// collectionItems and the VBox stay empty and in step.
        /// </summary>
        private void ClearUiCollectionItems()
        {
            // clear all items
            collectionItems.ForEach(c => collectionOfDataSources.Remove(c));
            collectionItems.ForEach(c => c.Dispose());
            collectionItems.Clear();
        }

        private void SetNumberOfDataSourceLabelText(int value)
        {
            // The count is formatted with int.ToString, which uses the current culture.
            numberOfDataSourcesValueLabel.Text = value.ToString();
        }

        /// <summary>
        /// Managed cleanup runs only when disposing: the row views first, then the shared
        /// disposables, which also unsubscribe from collection changes. The base class is disposed
        /// last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                collectionItems.ForEach(c => c.Dispose());
                collectionItems.Clear();
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
