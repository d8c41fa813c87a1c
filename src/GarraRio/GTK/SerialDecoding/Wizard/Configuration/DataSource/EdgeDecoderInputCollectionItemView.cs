/*
 * Provides a GTK grid row for editing one edge decoder input. A button shows the selected data
 * source and opens a popover listing the candidate sources. Two arrow buttons are attached to the
 * view model's MSB and LSB shift observers, and three panels edit invert on/off, threshold and
 * hysteresis. The constructor builds the widgets, binds them to the view model, shows them and
 * then calls Invalidate. Each change to the Sources collection rebuilds the popover grid;
 * per-source views and subscriptions sit in their own disposable set so they can be cleared
 * without touching the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio.Reactive.DataSources;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

using static GarraRioViews.SensitivityExtensions;
using static GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource {
    public class EdgeDecoderInputCollectionItemView : Grid {
        /// <summary>
        /// These are the two mutually exclusive classes toggled on selectedButton; SetStyleClass
        /// removes whichever one is not being applied.
        /// </summary>
        private static readonly string[] StyleClasses = {"fi_selected", "fi_normal"};
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Owns the source views and IsSelected subscriptions created by PopulateSources; it is
        /// cleared on every Sources change, which disposes them.
        /// </summary>
        private readonly CompositeDisposable sourceDisposables = new CompositeDisposable();
        private EdgeDecoderInputCollectionItemViewModel viewModel;
        private FixedTextButton selectedButton;
        private Grid sourcesGrid;
        private ThemeCssProvider themeCssProvider;
        private ButtonPanel<EdgeDecoderInputCollectionItemViewModel> invertButtonPanel;
        private CalculatorEntry<ThresholdDecoderInputViewModel> thresholdEntry;
        private PlusMinusGroup thresholdGroup;
        private EventBox thresholdEventBox;
        private CalculatorEntry<ThresholdDecoderInputViewModel> hysteresisEntry;
        private PlusMinusGroup hysteresisGroup;
        private EventBox hysteresisEventBox;
        private ThemedImageButton msbShiftButton;
        private ThemedImageButton lsbShiftButton;
        private Widget invertPanel;
        private Widget thresholdPanel;
        private Widget hysteresisPanel;
        private ThemedPopover popover;
        /// <summary>
        /// Passed to ThemeCssProvider in SetCss; the bordered-image-button class is applied to both
        /// shift buttons.
        /// </summary>
        private const string BorderedImageButtonCss = @"
        .bordered-image-button {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
        }

        .bordered-image-button:hover {
          background-color: {{ButtonHoverBackgroundColor}};
        }";

        /// <summary>
        /// InitializeComponent must run before Bind, because Bind dereferences the widgets it
        /// creates.
        /// </summary>
        public EdgeDecoderInputCollectionItemView(EdgeDecoderInputCollectionItemViewModel viewModel) {
            this.viewModel = viewModel;
            InitializeComponent();
            Bind();
            ShowAll();
            this.viewModel.Invalidate();
        }

        /// <summary>
        /// SetCss runs before the shift buttons are created because ThemeWidget needs
        /// themeCssProvider to be set.
        /// </summary>
        private void InitializeComponent() {
            Hexpand = true;
            Halign = Align.Fill;
            ColumnHomogeneous = false;
            SetCss();

            sourcesGrid = new Grid {
                RowHomogeneous = true,
                Halign = Align.Fill,
                Hexpand = true,
                RowSpacing = 4,
                ColumnSpacing = 4,
                Margin = 4
            };

            selectedButton = new FixedTextButton(string.Empty, true, true) {
                Hexpand = true,
                Vexpand = true,
                Halign = Align.Fill,
                Valign = Align.Fill,
                HeightRequest = 22,
                WidthRequest = 45,
                MaxFontSize = FontSizeVariables.SmallFontSize,
                MinFontSize = FontSizeVariables.ExtraSmallFontSize,
                LabelMaxWidth = 45,
                Ellipsize = Pango.EllipsizeMode.End,
                LabelMargin = 4,
                MarginRight = 4,
                CanFocus = false
            };
            selectedButton.ButtonReleaseEvent += SelectedButton_ButtonReleaseEvent;
            disposables.Add(Disposable.Create(() => selectedButton.ButtonReleaseEvent -= SelectedButton_ButtonReleaseEvent));
            disposables.Add(selectedButton);

            msbShiftButton = new ThemedImageButton("IconsImages.MSO_UpArrow_Alpha_76x64", isInverted: false, 20, 20, Align.Center, Align.Center) {
                MarginRight = 4
            };
            disposables.Add(msbShiftButton);
            themeCssProvider.ThemeWidget(msbShiftButton, "bordered-image-button", false);

            lsbShiftButton = new ThemedImageButton("IconsImages.MSO_DownArrow_Alpha_76x64", isInverted: false, 20, 20, Align.Center, Align.Center) {
                MarginRight = 9
            };
            disposables.Add(lsbShiftButton);
            themeCssProvider.ThemeWidget(lsbShiftButton, "bordered-image-button", false);

            invertPanel = MakeInvertPanel();
            thresholdPanel = MakeThresholdPanel();
            hysteresisPanel = MakeThresholdHysteresisPanel();

            Attach(selectedButton, 0, 0, 1, 1);
            Attach(msbShiftButton, 1, 0, 1, 1);
            Attach(lsbShiftButton, 2, 0, 1, 1);

            Attach(invertPanel, 3, 0, 1, 1);
            Attach(thresholdPanel, 4, 0, 1, 1);
            Attach(hysteresisPanel, 5, 0, 1, 1);

            popover = new ThemedPopover(selectedButton) { Position = PositionType.Bottom, Child = sourcesGrid };
            disposables.Add(popover);
            popover.Hidden += Popover_Hidden;
            disposables.Add(Disposable.Create(() => popover.Hidden -= Popover_Hidden));
        }

        /// <summary>
        /// Defines the "disabled" variable with two mappings, one keyed to GTK 3.18 and a fallback
        /// with a null version, before the provider is built from BorderedImageButtonCss.
        /// </summary>
        private void SetCss() {
            var substitutionEngine = new VariableSubstitutionEngine();
            substitutionEngine.Define("disabled", new List<VariableMapping> {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled")
            });
            themeCssProvider = new ThemeCssProvider(BorderedImageButtonCss, substitutionEngine);
            disposables.Add(themeCssProvider);
        }

        /// <summary>
        /// The returned VBox is owned by this grid once attached; only the button panel and its
        /// buttons are registered for disposal.
        /// </summary>
        private Widget MakeInvertPanel() {
            var panel = new VBox();

            invertButtonPanel = new ButtonPanel<EdgeDecoderInputCollectionItemViewModel>(viewModel) { HeightRequest = 22, WidthRequest = 78, MarginRight = 9 };
            disposables.Add(invertButtonPanel);
            panel.PackStart(invertButtonPanel, expand: true, fill: true, 0);

            // The Off button runs InvertOff and tracks IsNotInverted, while the On button below
            // runs InvertOn and tracks IsInverted. At most one shows as active as long as those
            // two flags stay opposite.
            var offButton = invertButtonPanel.CreateButton(viewModel.InvertOff, vm => vm.IsNotInverted, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
            disposables.Add(offButton);

            var onButton = invertButtonPanel.CreateButton(viewModel.InvertOn, vm => vm.IsInverted, "CommonTerms.On", -1, false, true, -1, -1, false, true);
            disposables.Add(onButton);

            return panel;
        }

        private Widget MakeThresholdPanel() {
            var panel = new VBox();
            // The entry is typed on ThresholdDecoderInputViewModel but receives viewModel, so the
            // item view model must derive from that type. It edits Threshold within
            // ThresholdRange.
            thresholdEntry = new CalculatorEntry<ThresholdDecoderInputViewModel>(viewModel, vm => vm.Threshold, vm => vm.ThresholdRange,
                                                                                 PositionType.Bottom, 3, false, null, default(CalculatorCommitModel));
            disposables.Add(thresholdEntry);
            // Wrapping the entry in an EventBox lets a button release anywhere over it open the
            // calculator popup through Threshold_OnButtonRelease.
            thresholdEventBox = new EventBox {Halign = Align.Fill, Hexpand = true, Valign = Align.Fill, Vexpand =true};
            thresholdEventBox.Add(thresholdEntry);
            thresholdEventBox.ButtonReleaseEvent += Threshold_OnButtonRelease;
            disposables.AddDisposeAction(() => thresholdEventBox.ButtonReleaseEvent -= Threshold_OnButtonRelease);
            // The minus and plus buttons call DecreaseThreshold and IncreaseThreshold directly,
            // around the event box.
            thresholdGroup = new PlusMinusGroup(thresholdEventBox, viewModel.DecreaseThreshold, viewModel.IncreaseThreshold,
                                                ButtonWidth, PlusMinusButtonPanelImageSize, largeRadius: false, showBorder: true) {
                HeightRequest = 22,
                WidthRequest = 93,
                Halign = Align.Fill,
                Hexpand = true,
                MarginRight = 9
            };
            disposables.Add(thresholdGroup);
            panel.PackStart(thresholdGroup, expand: true, fill: true, 0);
            return panel;
        }

        private void Threshold_OnButtonRelease(object sender, ButtonReleaseEventArgs args) {
            thresholdEntry.ShowPopup();
        }

        /// <summary>
        /// Mirrors MakeThresholdPanel for Hysteresis and HysteresisRange, but uses a Grid and no
        /// right margin because it fills the last column.
        /// </summary>
        private Widget MakeThresholdHysteresisPanel() {
            var panel = new Grid();
            hysteresisEntry = new CalculatorEntry<ThresholdDecoderInputViewModel>(viewModel, vm => vm.Hysteresis, vm => vm.HysteresisRange,
                                                                                  PositionType.Bottom, 3, false, null, default(CalculatorCommitModel));
            disposables.Add(hysteresisEntry);
            hysteresisEventBox = new EventBox { Halign = Align.Fill, Hexpand = true, Valign = Align.Fill, Vexpand = true };
            hysteresisEventBox.Add(hysteresisEntry);
            hysteresisEventBox.ButtonReleaseEvent += Hysteresis_OnButtonRelease;
            disposables.AddDisposeAction(()=>hysteresisEventBox.ButtonReleaseEvent -= Hysteresis_OnButtonRelease);
            hysteresisGroup = new PlusMinusGroup(hysteresisEventBox, viewModel.DecreaseHysteresis, viewModel.IncreaseHysteresis,
                                                 ButtonWidth, PlusMinusButtonPanelImageSize, largeRadius: false, showBorder: true) {
                HeightRequest = 22,
                WidthRequest = 93,
                Halign = Align.Fill,
                Hexpand = true
            };
            disposables.Add(hysteresisGroup);
            panel.Attach(hysteresisGroup, 0, 0, 1, 1);
            return panel;
        }

        private void Hysteresis_OnButtonRelease(object sender, ButtonReleaseEventArgs args) {
            hysteresisEntry.ShowPopup();
        }

        private void Bind() {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.SelectedDataSource, OnSelectedDataSourceChanged));
            disposables.Add(msbShiftButton.AttachObserver(viewModel.MsbShift));
            disposables.Add(lsbShiftButton.AttachObserver(viewModel.LsbShift));
            // AttachPropertyUp keeps each panel's Sensitive in step with its Enabled flag. The
            // SetSensitivity calls below apply the current values at once.
            disposables.Add(invertButtonPanel.AttachPropertyUp(viewModel, () => invertButtonPanel.Sensitive, () => viewModel.InvertEnabled));
            disposables.Add(thresholdGroup.AttachPropertyUp(viewModel, () => thresholdGroup.Sensitive, () => viewModel.ThresholdEnabled));
            disposables.Add(hysteresisGroup.AttachPropertyUp(viewModel, () => hysteresisGroup.Sensitive, () => viewModel.HysteresisEnabled));
            SetSensitivity(invertButtonPanel, viewModel.InvertEnabled);
            SetSensitivity(thresholdGroup, viewModel.ThresholdEnabled);
            SetSensitivity(hysteresisGroup, viewModel.HysteresisEnabled);

            // Fills the grid once before subscribing; UpdateSources ignores its arguments, so
            // nulls are fine here.
            UpdateSources(null, null);
            ((INotifyCollectionChanged)((AnalogDecoderInputViewModel)viewModel).Sources).CollectionChanged += UpdateSources;
            disposables.AddDisposeAction( ()=>((INotifyCollectionChanged)((AnalogDecoderInputViewModel)viewModel).Sources).CollectionChanged -= UpdateSources);
        }

        private void OnSelectedDataSourceChanged(IDataSourceOptionsSet? dataSource) {
            // A null source shows the localized empty-data-source text and forces the normal
            // style, since no selection remains to highlight.
            selectedButton.Label = dataSource?.NameOption.CurrentValue ?? localizer.GetString("SerialDecoding.EmptyDataSource");
            if (dataSource == null)
                SetSelectedStyle(false);
        }

        /// <summary>
        /// Every change, whatever its kind, triggers a full rebuild. The old children are removed,
        /// their views and subscriptions are disposed through Clear, and then the grid is
        /// repopulated.
        /// </summary>
        private void UpdateSources(object sender, NotifyCollectionChangedEventArgs args) {
            sourcesGrid.RemoveRange(sourcesGrid.Children);
            sourceDisposables.Clear();
            PopulateSources();
        }

        /// <summary>
        /// Sources are laid out eight per row: index 10 goes to column 2 (10 % 8) and row 1 (10 /
        /// 8).
        /// </summary>
        private void PopulateSources() {
            for (var index = 0; index < ((AnalogDecoderInputViewModel)viewModel).Sources.Count; index++) {
                var source = ((AnalogDecoderInputViewModel)viewModel).Sources[index];
                sourceDisposables.Add(source.AttachMethodUp(() => source.IsSelected, OnSourceSelected));

                // The view type is resolved from the source's runtime type; the as-cast yields
                // null if the located view is not a Widget.
                var sourceView = viewLocator.CreateView(source.GetType(), new object[] { source }) as Widget;
                sourceDisposables.Add(sourceView);
                sourcesGrid.Attach(sourceView, index % 8, index / 8, 1, 1);
            }
        }

        /// <summary>
        /// Only a change to true closes the popover; deselection of the previous source is ignored.
        /// </summary>
        private void OnSourceSelected(bool isSelected) {
            if (isSelected)
                Popover_Hidden(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opening the popover marks the button as selected until the popover is hidden.
        /// </summary>
        private void SelectedButton_ButtonReleaseEvent(object sender, ButtonReleaseEventArgs args) {
            popover?.ShowAll();
            SetSelectedStyle(true);
        }

        /// <summary>
        /// Called both by the popover's Hidden event and directly by OnSourceSelected, so it hides
        /// explicitly and resets the style in both cases.
        /// </summary>
        private void Popover_Hidden(object sender, EventArgs args) {
            popover.Hide();
            SetSelectedStyle(false);
        }

        private void SetSelectedStyle(bool isSelected) {
            SetStyleClass(isSelected ? "fi_selected" : "fi_normal");
        }

        /// <summary>
        /// For example, applying "fi_selected" removes "fi_normal" if present and then adds
        /// "fi_selected". Both steps are skipped when StyleContext is null.
        /// </summary>
        private void SetStyleClass(string styleClass) {
            foreach (var otherClass in StyleClasses.Where(name => name != styleClass)) {
                if (selectedButton.StyleContext != null && selectedButton.StyleContext.ListClasses().Any(name => name == otherClass))
                    selectedButton.StyleContext.RemoveClass(otherClass);
            }
            selectedButton.StyleContext?.AddClass(styleClass);
        }

        /// <summary>
        /// Source views and subscriptions are disposed first; disposables then unhooks the event
        /// handlers, including the Sources CollectionChanged subscription, and disposes the widgets
        /// it owns.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                sourceDisposables?.Dispose();
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
