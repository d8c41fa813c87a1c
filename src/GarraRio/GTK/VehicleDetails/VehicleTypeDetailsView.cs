/*
 * Lays out vehicle type, make, model, generation and year fields in a themed card. A vehicle-type
 * choice row spans the top, the make and model auto-complete views fill the left column, and the
 * generation entry and year view fill the right column. The make, model and year views come from
 * the view locator for their child view models, while the generation entry is kept in two-way sync
 * with the view model's Generation through the handlers here. The models list follows
 * ModelsAutoCompleteEnabled, and labels can carry a validation marker.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRioViews;
using System.Reactive.Disposables;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRio.GTK.VehicleDetails
{
    public class VehicleTypeDetailsView : Grid
    {
        private readonly VehicleTypeDetailsViewModel viewModel;
        private readonly CompositeDisposable disposables;
        private readonly ThemeCssProvider themer;
        private readonly IViewLocator viewLocator;
        private readonly bool requiredForUploadMarkerVisible;
        private NoClickThroughEntry generationEntry;
        private ModelsAutoCompleteListBoxView modelsAutoCompleteListBox;

        /// <summary>
        /// Shared by all instances, and used only to fetch the validation marker text that is
        /// appended to labels.
        /// </summary>
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Defines the entry and card classes used here. The velbebex_medium_font_size class
        /// applied to labels is not defined in this text.
        /// </summary>
        private const string css = @"
      .entry {
        font-size: {{$mediumFont}};
        font-stretch: ultra-condensed;
        color: {{MainWindowForegroundColor}};
        padding: 1px;
        border: 1px solid {{TextBoxEnabledBorderColor}};
        border-radius: {{$noneCornerRadius}};
        background-color: {{DialogBackgroundColor}};
      }
      .entry:selected {
        background-color: {{TextBoxEnabledBorderColor}};
        color: {{CalculatorTextBoxFontColor}};
      }
      .card {
        border: 1px solid {{MainWindowBackgroundColor}};
        border-radius: {{$normalCornerRadius}};
        background-color: {{DialogBackgroundColor}};
        padding: 2.5px 5px;
      }
      ";

        public VehicleTypeDetailsView(VehicleTypeDetailsViewModel viewModel, bool requiredForUploadMarkerVisible)
        {
            this.viewModel = viewModel;
            this.requiredForUploadMarkerVisible = requiredForUploadMarkerVisible;
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            disposables = new CompositeDisposable();

            // The themer must exist before CreateContent, which themes the card, the generation
            // entry and each label through it.
            themer = new(css);
            disposables.Add(themer);

            CreateContent();
            BindViewModels();
        }

        private void CreateContent()
        {
            ColumnHomogeneous = true;
            themer.ThemeWidget(this, "card");

            // Bound to the VehicleType value and its VehicleTypeChoices, and placed later in the
            // top row spanning both columns.
            MultiStateListRow<VehicleTypeDetailsViewModel> vehicleTypeListBox = new(viewModel, vm => vm.VehicleType, vm => vm.VehicleTypeChoices, "VehicleDetails.VehicleType.{0}")
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.End,
                Vexpand = false,
                Hexpand = false,
                MarginTop = 2,
                MarginBottom = 7
            };
            disposables.Add(vehicleTypeListBox);

            VBox leftColumnStack = new()
            {
                Name = "VehicleTypeDetailsLeftStack",
                Halign = Align.Start,
                Valign = Align.Start
            };
            disposables.Add(leftColumnStack);

            // The cast gives null if the located view is not a MakesAutoCompleteListBoxView, and
            // SetAutoCompleteListBoxAttributes returns early for a null widget.
            var makesView = (viewLocator.CreateView(viewModel.VehicleMakesVm.GetType(), viewModel.VehicleMakesVm)) as MakesAutoCompleteListBoxView;
            SetAutoCompleteListBoxAttributes(makesView);
            disposables.Add(makesView);

            leftColumnStack.PackStart(CreateGrid(CreateFixedBox("VehicleDetails.Make", true), makesView, 1), false, false, 2);

            modelsAutoCompleteListBox = (viewLocator.CreateView(viewModel.VehicleModelsVm.GetType(), viewModel.VehicleModelsVm)) as ModelsAutoCompleteListBoxView;
            SetAutoCompleteListBoxAttributes(modelsAutoCompleteListBox);
            // Sensitivity starts from the view model's current value, and
            // OnViewModelModelAutoCompleteEnabledChanged keeps it in step afterwards.
            modelsAutoCompleteListBox.Sensitive = viewModel.ModelsAutoCompleteEnabled;
            disposables.Add(modelsAutoCompleteListBox);

            leftColumnStack.PackStart(CreateGrid(CreateFixedBox("VehicleDetails.Model", true), modelsAutoCompleteListBox, 1), false, false, 2);

            VBox rightColumnStack = new()
            {
                Name = "VehicleTypeDetailsRightStack",
                Halign = Align.End,
                Valign = Align.Start
            };
            disposables.Add(rightColumnStack);

            // Generation gets no validation marker, while vehicle type, make, model and year pass
            // true to CreateFixedBox.
            generationEntry = CreateGenerationEntry(viewModel.Generation);
            SetEntryAttributes(generationEntry, 1);

            rightColumnStack.PackStart(CreateGrid(CreateFixedBox("VehicleDetails.Generation"), generationEntry, 1), false, false, 2);

            // Only a Widget is needed, so any view the locator returns for the year view model is
            // accepted, and SetEntryAttributes returns early on null.
            var yearView = (viewLocator.CreateView(viewModel.YearVm.GetType(), viewModel.YearVm)) as Widget;
            SetEntryAttributes(yearView, 1);

            disposables.Add(yearView);

            rightColumnStack.PackStart(CreateGrid(CreateFixedBox("VehicleDetails.Year", true), yearView, 1), false, false, 2);

            // Row 0 spans both columns. Row 1 holds the left stack in column 0 and the right stack
            // in column 1, and ColumnHomogeneous keeps the two columns equal.
            Attach(CreateGrid(CreateFixedBox("VehicleDetails.VehicleType", true), vehicleTypeListBox, 1), 0, 0, 2, 1);
            Attach(leftColumnStack, 0, 1, 1, 1);
            Attach(rightColumnStack, 1, 1, 1, 1);
        }

        private void BindViewModels()
        {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Generation, OnViewModelGenerationChanged));
            // This handler is removed explicitly in Dispose rather than through the disposables
            // collection.
            generationEntry.Changed += OnGenerationChanged;

            disposables.Add(viewModel.AttachMethodUp(() => viewModel.ModelsAutoCompleteEnabled, OnViewModelModelAutoCompleteEnabledChanged));
        }

        private void OnViewModelGenerationChanged(string newGenerationValue)
        {
            // The comparison stops an echo: writing Buffer.Text raises Changed, and
            // OnGenerationChanged then finds the text equal to Generation and does not write it
            // back. A null Generation is shown as empty text.
            if (generationEntry.Buffer.Text != newGenerationValue)
            {
                generationEntry.Buffer.Text = newGenerationValue ?? string.Empty;
            }
        }

        private void OnGenerationChanged(object sender, System.EventArgs args)
        {
            // Writes the typed text to the view model only when it differs, so text that the view
            // model itself just placed in the buffer is not sent back.
            if (sender is not null && generationEntry.Buffer.Text != viewModel.Generation)
            {
                viewModel.Generation = generationEntry.Buffer.Text;
            }
        }

        private void OnViewModelModelAutoCompleteEnabledChanged(bool isEnabled)
        {
            modelsAutoCompleteListBox.Sensitive = isEnabled;
        }

        private NoClickThroughEntry CreateGenerationEntry(string generationText)
        {
            NoClickThroughEntry generation = new()
            {
                Text = generationText,
                HasFrame = true
            };

            themer.ThemeWidget(generation, "entry");
            disposables.Add(generation);

            return generation;
        }

        private FixedBox CreateFixedBox(string text, bool validationMarkerRequired = false)
        {
            var label = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Yalign = 0,
                Xalign = 0,
                MarginTop = 5,
                Wrap = true
            };

            themer.ThemeWidget(label, "velbebex_medium_font_size");
            disposables.Add(label.Localize(text));

            // The marker is appended only when this view shows upload markers and the caller flags
            // the field, as the Make label is flagged when requiredForUploadMarkerVisible is true.
            if (requiredForUploadMarkerVisible && validationMarkerRequired)
            {
                label.LabelProp += localizer.GetString("LoadAndSave.ValidationMarker");
            }

            // The fixed 140-pixel width gives every label the same column width, so the value
            // widgets line up.
            FixedBox box = new(true, true)
            {
                Halign = Align.Start,
                Valign = Align.Fill,
                Vexpand = true,
                WidthRequest = 140
            };
            disposables.Add(box);

            box.Add(label);

            return box;
        }

        private Grid CreateGrid(FixedBox labelBox, Widget value, int height)
        {
            Grid grid = new()
            {
                Valign = Align.Start
            };

            grid.Attach(labelBox, 0, 0, 1, 1);
            // The height argument is the row span of the value widget, and every caller passes 1.
            grid.Attach(value, 1, 0, 1, height);

            return grid;
        }

        private void SetEntryAttributes(Widget widget, int height)
        {
            if (widget is null)
            {
                return;
            }

            // With a height of 1 the widget requests 22 by 192 pixels, the same as the
            // auto-complete boxes, but it is aligned to the end instead of the start.
            widget.HeightRequest = 22 * height;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.End;
            widget.Vexpand = false;
            widget.Hexpand = false;
        }

        private void SetAutoCompleteListBoxAttributes(AutoCompleteListBox widget)
        {
            if (widget is null)
            {
                return;
            }

            widget.HeightRequest = 22;
            widget.WidthRequest = 192;
            widget.Valign = Align.Center;
            widget.Halign = Align.Start;
            widget.Vexpand = false;
            widget.Hexpand = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the collection releases the themer, the child views and the bindings
                // before the base disposal runs.
                disposables.Dispose();
                generationEntry.Changed -= OnGenerationChanged;
            }

            base.Dispose(disposing);
        }
    }
}
